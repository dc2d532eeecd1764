/*
 * Stock type value whose identity is three flags (Used, Defective, Returned) and two strings
 * (Discriminator, Qualifier). A new instance starts both strings at the "-" marker rather than
 * null. CopyFrom builds a new MStockType from any IStockType, and both Equals overloads and
 * GetHashCode work over exactly those five values.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MStockType : BindableBase, IBean, IStockType, IEquatable<MStockType>
    {

        /// <summary>
        /// Marker the constructor puts into Discriminator and Qualifier; equality treats "-" and
        /// null as different values.
        /// </summary>
        public const string nullValue = "-";

        /// <summary>
        /// Not part of equality, hashing or CopyFrom, so two stock types that differ only here
        /// compare equal, and a copy always starts with false.
        /// </summary>
        public bool UseDiscriminatorInExclusiveWay { get; set; }

        public MStockType()
        {
            Discriminator = nullValue;
            Qualifier = nullValue;
        }

        /// <summary>
        /// Returns null for null input. The object initializer runs after the constructor, so the
        /// source's strings replace the "-" defaults even when they are null.
        /// </summary>
        public static MStockType CopyFrom(IStockType st)
        {
            return st == null ? null : new MStockType { Used = st.Used, Defective = st.Defective, Returned = st.Returned, Discriminator = st.Discriminator, Qualifier = st.Qualifier };
        }

        public virtual string getJavaEntityClassName(){
	        return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MStockType";
        }

        private bool _Defective;
        private string _Discriminator;
        private string _Qualifier;
        private bool _Returned;
        private bool _Used;

        public bool Defective
        {
            get { return _Defective; }
            set { SetProperty(ref _Defective, value); }
        }

        public string Discriminator
        {
            get { return _Discriminator; }
            set { SetProperty(ref _Discriminator, value); }
        }

        public string Qualifier
        {
            get { return _Qualifier; }
            set { SetProperty(ref _Qualifier, value); }
        }

        public bool Returned
        {
            get { return _Returned; }
            set { SetProperty(ref _Returned, value); }
        }

        public bool Used
        {
            get { return _Used; }
            set { SetProperty(ref _Used, value); }
        }

        public override bool Equals(object obj)
        {
            // Accepts any IStockType, not just MStockType; the string comparisons treat two nulls
            // as equal.
            if (!(obj is IStockType stObj)) return false;

            return Used == stObj.Used && Defective == stObj.Defective && Returned == stObj.Returned &&
                    string.Equals(Discriminator, stObj.Discriminator) && string.Equals(Qualifier, stObj.Qualifier);
        }

        public bool Equals(MStockType other)
        {
            return other != null 
                && Defective == other.Defective 
                && Discriminator == other.Discriminator 
                && Qualifier == other.Qualifier 
                && Returned == other.Returned 
                && Used == other.Used;
        }

        public override int GetHashCode()
        {
            // Mixes the same five values that Equals compares, in a fixed order, so equal
            // MStockType objects hash alike. Changing any of them while the object is in a hash
            // set or used as a dictionary key leaves it filed under its old hash.
            var hashCode = 1970635970;
            hashCode = hashCode * -1521134295 + Defective.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Discriminator);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Qualifier);
            hashCode = hashCode * -1521134295 + Returned.GetHashCode();
            hashCode = hashCode * -1521134295 + Used.GetHashCode();
            return hashCode;
        }

    }
}
