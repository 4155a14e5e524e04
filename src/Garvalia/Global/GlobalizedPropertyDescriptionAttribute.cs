using System;
using System.ComponentModel;
using System.Resources;

namespace Garvalia.Global
{
    /// <summary>
    /// To add globalized Description to PropertyDescriptor derived class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GlobalizedPropertyDescriptionAttribute : System.Attribute
    {

        /// <summary>
        /// Set only by the one-argument constructor. When not null, GlobalizedPropertyDescriptor
        /// returns it and skips the resource lookup.
        /// </summary>
        private string _Description = null;

        /// <summary>
        /// Base name part of the resource. The lookup prefixes it with the namespace of the
        /// property's component type.
        /// </summary>
        private string _Resource = null;
        /// <summary>
        /// Entry looked up in that resource. It is also shown as the description when the lookup
        /// finds nothing or fails.
        /// </summary>
        private string _Key = null;

        /// <summary>
        /// Sets Description for a specific property.
        /// </summary>
        /// <param name="description">Description</param>
        public GlobalizedPropertyDescriptionAttribute(string description)
        {
            _Description = description;
        }

        /// <summary>
        /// Sets a resource's [Key] for localizing Description to a specific property.
        /// </summary>
        /// <param name="resource">Resource Name</param>
        /// <param name="key">Resource's Key Name</param>
        public GlobalizedPropertyDescriptionAttribute(string resource, string key)
        {
            _Resource = resource;
            _Key = key;
        }

        /// <summary>
        /// Gets Property's Description.
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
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
