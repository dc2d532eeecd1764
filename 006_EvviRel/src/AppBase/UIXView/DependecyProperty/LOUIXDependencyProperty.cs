/*
 * Identifies a property by its name and owning type. Register creates a new instance on each call.
 * Two instances are equal when their owner types match and their names are equal, so separately
 * registered keys with the same pair compare equal and hash alike. The generic subclass adds a
 * settable PropertyType value of type T.
 */
using System;

namespace AppBase.UIXView.DependecyProperty
{
    public class LOUIXDependencyProperty
    {
        private string _name;
        private Type _ownerType;
        /// <summary>
        /// Computed once in the constructor from name and owner. Neither field is set anywhere
        /// else, so the cached hash stays in step with Equals.
        /// </summary>
        private int _myHashCode; //Cache

        public string Name
        {
            get { return _name; }
        }

        public Type OwnerType
        {
            get { return _ownerType; }
        }

        protected LOUIXDependencyProperty(string name, Type ownerType)
        {
            _name = name;
            _ownerType = ownerType;
            _myHashCode = _name.GetHashCode() ^ _ownerType.GetHashCode();
        }

        public override int GetHashCode()
        {
            return _myHashCode;
        }

        public override bool Equals(object o)
        {
            if (o is not null && o is LOUIXDependencyProperty)
            {
                return this.Equals((LOUIXDependencyProperty)o);
            }
            return false;
        }

        public bool Equals(LOUIXDependencyProperty o)
        {
            return (o.OwnerType == _ownerType && _name.Equals(o._name));
        }

        public static LOUIXDependencyProperty Register(string name, Type ownerType)
        {
            return new LOUIXDependencyProperty(name, ownerType);
        }
    }

    public class LOUIXDependencyProperty<T> : LOUIXDependencyProperty
    {
        private T _propertyType;

        protected LOUIXDependencyProperty(string name, Type ownerType) : base(name, ownerType)
        {
        }

        public T PropertyType { get => _propertyType; set => _propertyType = value; }

        public static new LOUIXDependencyProperty<T> Register(string name, Type ownerType)
        {
            return new LOUIXDependencyProperty<T>(name, ownerType);
        }
    }
}
