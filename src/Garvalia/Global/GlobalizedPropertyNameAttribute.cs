using System;
using System.ComponentModel;
using System.Resources;

namespace Garvalia.Global
{
    /// <summary>
    /// To add globalized Name to PropertyDescriptor derived class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GlobalizedPropertyNameAttribute : System.Attribute
    {

        /// <summary>
        /// Set only by the one-argument constructor. When not null, GlobalizedPropertyDescriptor
        /// returns it and skips the resource lookup.
        /// </summary>
        private string _Name = null;

        /// <summary>
        /// Base name part of the resource. The lookup prefixes it with the namespace of the
        /// property's component type.
        /// </summary>
        private string _Resource = null;
        /// <summary>
        /// Entry looked up in that resource. It is also shown as the name when the lookup finds
        /// nothing or fails.
        /// </summary>
        private string _Key = null;

        /// <summary>
        /// Sets Display Name for a specific property.
        /// </summary>
        /// <param name="name">Name</param>
        public GlobalizedPropertyNameAttribute(string name)
        {
            _Name = name;
        }

        /// <summary>
        /// Sets a resource's [Key] for localizing name to a specific property.
        /// </summary>
        /// <param name="resource">Resource Name</param>
        /// <param name="key">Resource's Key Name</param>
        public GlobalizedPropertyNameAttribute(string resource, string key)
        {
            _Resource = resource;
            _Key = key;
        }

        /// <summary>
        /// Gets Property's Display Name.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
        }

        /// <summary>
        /// Gets assigned Resource's Name.
        /// </summary>
        public string Resource
        {
            get
            {
                return _Resource;
            }
        }

        /// <summary>
        /// Gets asigned Resource's Key.
        /// </summary>
        public string Key
        {
            get
            {
                return _Key;
            }
        }

    }

}
