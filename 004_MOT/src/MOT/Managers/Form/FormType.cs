/*
 * Value key for a form made of Type, SubType and ObjectType, usable in hashed collections.
 */
using System;
using MOT.Communication.Datatypes.Form;

namespace MOT.Managers.Form
{
    public class FormType: IEquatable<FormType>
    {
        public FormType(MForm form)
        {
            Type = form.Type;
            SubType = form.SubType;
            ObjectType = form.ObjectType;
        }

        public FormType() { }

        public string Type { get; set; }
        public string SubType { get; set; }

        public string ObjectType { get; set; }

        public override bool Equals(object obj)
        {
            // Exact runtime types must match, so a subclass instance never equals a base FormType.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            FormType another = (FormType)obj;

            return Type == another.Type &&
                   SubType == another.SubType &&
                   ObjectType == another.ObjectType;            
        }

        public bool Equals(FormType obj)
        {
            // Same rules as Equals(object), including the null and runtime type checks.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            return Type == obj.Type &&
                   SubType == obj.SubType &&
                   ObjectType == obj.ObjectType;         
        }
        

        public override int GetHashCode()
        {
            // SubType is left out of the hash: types differing only in SubType share a hash but
            // stay unequal; with Type and ObjectType both null the hash is 1.
            int hash = 1;
            try
            {
                if (Type != null)
                    hash = hash ^ Type.GetHashCode();

                if (ObjectType != null)
                    hash = hash ^ ObjectType.GetHashCode();
            }
            catch { }

            return hash;
        }

    }
}
