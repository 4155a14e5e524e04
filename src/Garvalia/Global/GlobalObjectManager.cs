using System;
using System.ComponentModel;
using Garvalia.Global;

namespace Garvalia.Global
{
    /// <summary>
    /// Convert PropertyDescriptor to GlobalizedPropertyDescriptor.
    /// </summary>
    public class GlobalObjectManager : ICustomTypeDescriptor
    {

        /// <summary>
        /// Filled on the first GetProperties() call and kept for the life of this manager, so later
        /// changes to the target's descriptors are not picked up.
        /// </summary>
        private PropertyDescriptorCollection globalizedProps;

        /// <summary>
        /// Every ICustomTypeDescriptor member answers for this object, so a property grid showing
        /// this manager sees the target's metadata.
        /// </summary>
        private object REALTARGET = null;

        /// <summary>
        /// Initializes GlobalObjectManager.
        /// </summary>
        /// <param name="realTarget">Target you want to convert PropertyDescriptor to GlobalizedPropertyDescriptor.</param>
        public GlobalObjectManager(object realTarget)
        {

            REALTARGET = realTarget;

        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public string GetClassName()
        {
            // Passing true as noCustomTypeDesc reads the target's own type metadata without asking
            // any custom type descriptor the target may have.
            return TypeDescriptor.GetClassName(REALTARGET, true);
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(REALTARGET, true);
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(REALTARGET, true);
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(REALTARGET, true);
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(REALTARGET, true);
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(REALTARGET, true);
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <param name="editorBaseType"></param>
        /// <returns></returns>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(REALTARGET, editorBaseType, true);
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(REALTARGET, attributes, true);
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(REALTARGET, true);
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {

            // A filtered collection is made anew; only the unfiltered one is kept.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(REALTARGET, attributes, true);

            return InitPropertyDescriptorCollection(props);

        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties()
        {

            if (globalizedProps == null)
            {

                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(REALTARGET, true);

                globalizedProps = InitPropertyDescriptorCollection(props);

            }

            return globalizedProps;

        }

        /// <summary>
        /// Wraps each descriptor in order so DisplayName and Description can come from the
        /// Globalized attributes, while reads and writes still go through the wrapped descriptor.
        /// </summary>
        private PropertyDescriptorCollection InitPropertyDescriptorCollection(PropertyDescriptorCollection props)
        {
            // Passing null gives an empty collection that Add can fill.
            PropertyDescriptorCollection newProps = new PropertyDescriptorCollection(null);

            foreach (PropertyDescriptor descriptor in props)
            {

                newProps.Add(new GlobalizedPropertyDescriptor(descriptor));

            }

            return newProps;
        }

        /// <summary>
        /// Inherit from interface ICustomTypeDescriptor.
        /// </summary>
        /// <param name="pd"></param>
        /// <returns></returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Returns the target rather than this wrapper, so descriptor GetValue and SetValue
            // calls act on the object that owns the properties.
            return REALTARGET;
        }

    }

}
