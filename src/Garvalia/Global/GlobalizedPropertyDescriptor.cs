using System;
using System.Text;
using System.ComponentModel;
using System.Resources;
using Garvalia.Global;

namespace Garvalia.Global
{
    /// <summary>
    /// Property Descriptor which can convert Display Name and Description into localized string.
    /// GlobalizedPropertyNameAttribute and GlobalizedPropertyDescriptionAttribute must be used.
    /// </summary>
    public class GlobalizedPropertyDescriptor : PropertyDescriptor
    {

        /// <summary>
        /// Every member but DisplayName and Description delegates here, so value access and type
        /// information are those of the wrapped descriptor.
        /// </summary>
        private PropertyDescriptor _BaseDescriptor = null;

        /// <summary>
        /// Initialize GlobalizedPropertyDescriptor.
        /// </summary>
        /// <param name="baseDescriptor">Base property descriptor to be converted.</param>
        public GlobalizedPropertyDescriptor(PropertyDescriptor baseDescriptor)
            : base(baseDescriptor)
        {
            _BaseDescriptor = baseDescriptor;
        }

        /// <summary>
        /// Get the name of this property to display.
        /// </summary>
        public override string DisplayName
        {

            get
            {

                GlobalizedPropertyNameAttribute _GPNA;

                string _String;

                string _Resource;

                string _Key;

                string _Namespace;

                System.Reflection.Assembly _Assembly;

                System.Resources.ResourceManager _RM;

                //Search attributes for GlobalizedPropertyNameAttribute instance.
                foreach (System.Attribute attrib in _BaseDescriptor.Attributes)
                {

                    //When base attriute is GlobalizedPropertyNameAttribute...
                    _GPNA = attrib as GlobalizedPropertyNameAttribute;

                    // Only the first GlobalizedPropertyNameAttribute found is used, since every
                    // branch below returns.
                    if (_GPNA != null)
                    {

                        // A fixed name wins over the resource lookup.
                        if (_GPNA.Name != null)
                        {

                            //If property has name, return it.
                            return _GPNA.Name;

                        }
                        else
                        {

                            _String = null;
                            _Resource = _GPNA.Resource;
                            _Key = _GPNA.Key;
                            // Example: component type App.Model.Customer with Resource "Labels"
                            // gives the base name "App.Model.Labels". A type in the global
                            // namespace has a null Namespace, which gives ".Labels".
                            _Namespace = _BaseDescriptor.ComponentType.Namespace;
                            _Assembly = _BaseDescriptor.ComponentType.Assembly;

                            try
                            {
                                // A new ResourceManager is built on every read, and GetString uses
                                // the current UI culture, so the shown name follows culture
                                // changes.
                                _RM = new ResourceManager(_Namespace + "." + _Resource, _Assembly);

                                _String = _RM.GetString(_Key);

                                // A missing entry shows the key itself instead of null.
                                return (_String != null) ? _String : _Key;

                            }
                            catch
                            {
                                // Any failure, such as no resource embedded under that name, falls
                                // back to the key and drops the exception.
                                return _Key;
                            }

                        }

                    }

                }

                //If property has no GlobalizedPropertyNameAttribute, return it's name.
                return _BaseDescriptor.Name;

            }

        }

        /// <summary>
        /// Get the description of this property to display.
        /// </summary>
        public override string Description
        {

            get
            {

                GlobalizedPropertyDescriptionAttribute _GPDA;

                string _String;

                string _Resource;

                string _Key;

                string _Namespace;

                System.Reflection.Assembly _Assembly;

                System.Resources.ResourceManager _RM;

                //Search attributes for GlobalizedPropertyDescriptionAttribute instance.
                foreach (System.Attribute attrib in _BaseDescriptor.Attributes)
                {

                    //When base attriute is GlobalizedPropertyDescriptionAttribute...

                    _GPDA = attrib as GlobalizedPropertyDescriptionAttribute;

                    // Same rules as DisplayName: the first matching attribute decides, fixed text
                    // wins, and otherwise the resource lookup runs with the key as fallback.
                    if (_GPDA != null)
                    {

                        if (_GPDA.Description != null)
                        {

                            //If property has description, return it.
                            return _GPDA.Description;

                        }
                        else
                        {

                            _String = null;
                            _Resource = _GPDA.Resource;
                            _Key = _GPDA.Key;
                            // The resource base name is built as for DisplayName: the component
                            // namespace, a dot, then Resource.
                            _Namespace = _BaseDescriptor.ComponentType.Namespace;
                            _Assembly = _BaseDescriptor.ComponentType.Assembly;

                            try
                            {

                                _RM = new ResourceManager(_Namespace + "." + _Resource, _Assembly);

                                _String = _RM.GetString(_Key);

                                return (_String != null) ? _String : _Key;

                            }
                            catch
                            {
                                return _Key;
                            }

                        }

                    }

                }

                //If property has no GlobalizedPropertyDescriptionAttribute, return it's description.
                return _BaseDescriptor.Description;

            }

        }

        /// <summary>
        /// Inherit from class PropertyDescriptor
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override bool CanResetValue(object component)
        {
            return _BaseDescriptor.CanResetValue(component);
        }

        /// <summary>
        /// Inherit from class PropertyDescriptor
        /// </summary>
        public override Type ComponentType
        {
            get { return _BaseDescriptor.ComponentType; }
        }

        /// <summary>
        /// Inherit from class PropertyDescriptor
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override object GetValue(object component)
        {
            return _BaseDescriptor.GetValue(component);
        }

        /// <summary>
        /// Inherit from class PropertyDescriptor
        /// </summary>
        public override bool IsReadOnly
        {
            get { return _BaseDescriptor.IsReadOnly; }
        }

        /// <summary>
        /// Inherit from class PropertyDescriptor
        /// </summary>
        public override string Name
        {
            get { return _BaseDescriptor.Name; }
        }

        /// <summary>
        /// Inherit from class PropertyDescriptor
        /// </summary>
        public override Type PropertyType
        {
            get { return _BaseDescriptor.PropertyType; }
        }

        /// <summary>
        /// Inherit from class PropertyDescriptor
        /// </summary>
        /// <param name="component"></param>
        public override void ResetValue(object component)
        {
            _BaseDescriptor.ResetValue(component);
        }

        /// <summary>
        /// Inherit from class PropertyDescriptor
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override bool ShouldSerializeValue(object component)
        {
            return _BaseDescriptor.ShouldSerializeValue(component);
        }

        /// <summary>
        /// Inherit from class PropertyDescriptor
        /// </summary>
        /// <param name="component"></param>
        /// <param name="value"></param>
        public override void SetValue(object component, object value)
        {
            _BaseDescriptor.SetValue(component, value);
        }

    }

}
