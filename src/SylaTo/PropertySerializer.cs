/*
 * Converts property values to and from XML attributes for save data, with one branch per supported
 * property type. Deserialize looks up the attribute named by StorageName, or by the property name
 * when that is null, parses it and assigns it, falling back to a fixed default for the type when
 * the attribute is absent. Serialize writes an attribute only when the value differs from that
 * same default. For most types, a value left out on write therefore comes back as the matching
 * default on read. Entity and Script references are stored by name and resolved through
 * GameSession.Current on read, so the session must already hold them.
 */
using Microsoft.Xna.Framework;
using System;
using System.Reflection;
using System.Xml;
using SylaTo.Scripting;
using TinyEngine;

namespace SylaTo
{
    internal static class PropertySerializer
    {
        internal static void Deserialize(PropertyInfo propertyInfo, object obj, PersistentPropertyBaseAttribute persistentProperty, XmlNode entity)
        {
            string storageName = persistentProperty.StorageName ?? propertyInfo.Name;
            XmlAttribute attribute = entity.Attributes[storageName];
            // Animations are handled before the CanWrite check, so a read-only animation property
            // is still restored. The value is not assigned: the named animation is played on the
            // sprite. A missing attribute means the entity's DefaultAnimationName, and a name the
            // sprite does not have is ignored.
            if (propertyInfo.PropertyType == typeof(SpriteAnimation))
            {
                AnimatedSprite animatedSprite = obj as AnimatedSprite;
                if (animatedSprite != null)
                {
                    string defaultAnimationName = (obj as Entity).DefaultAnimationName;
                    string animationName = (attribute == null) ? defaultAnimationName : attribute.Value;
                    if (animatedSprite.Animations.Contains(animationName))
                    {
                        animatedSprite.PlayAnimation(animationName, true, AnimationDirection.Forward);
                    }
                }

                return;
            }

            // Non-writable properties of every other type are skipped without error.
            if (!propertyInfo.CanWrite)
            {
                return;
            }

            // With Preserve set, a missing attribute keeps the current value. Without it, the
            // branches below reset the property to their default.
            if ((attribute == null) && (persistentProperty.Preserve))
            {
                return;
            }

            if (propertyInfo.PropertyType == typeof(bool))
            {
                // Only bool honours DefaultValue on read. For example, with DefaultValue true and
                // no attribute, the property becomes true, matching Serialize, which omitted it
                // for being equal to true.
                object defaultValue = persistentProperty.DefaultValue ?? false;
                propertyInfo.SetValue(obj, (attribute == null) ? defaultValue : XmlConvert.ToBoolean(attribute.Value));
            }
            else if (propertyInfo.PropertyType == typeof(Color))
            {
                propertyInfo.SetValue(obj, (attribute == null) ? Sprite.DefaultColor : attribute.Value.ToColor());
            }
            else if (typeof(Entity).IsAssignableFrom(propertyInfo.PropertyType))
            {
                // A missing attribute passes null to GetEntity, so the property takes whatever the
                // session returns for no name.
                propertyInfo.SetValue(obj, GameSession.Current.GetEntity((attribute != null) ? attribute.Value : null));
            }
            else if (typeof(Enum).IsAssignableFrom(propertyInfo.PropertyType))
            {
                // Serialize writes enums as their numeric value, such as "3", which Enum.Parse
                // accepts. A missing attribute parses "0", giving the zero-valued member.
                string enumValue = (attribute == null) ? "0" : attribute.Value;
                propertyInfo.SetValue(obj, Enum.Parse(propertyInfo.PropertyType, enumValue));
            }
            else if (propertyInfo.PropertyType == typeof(int))
            {
                propertyInfo.SetValue(obj, (attribute == null) ? 0 : XmlConvert.ToInt32(attribute.Value));
            }
            else if (propertyInfo.PropertyType == typeof(long))
            {
                propertyInfo.SetValue(obj, (attribute == null) ? 0 : XmlConvert.ToInt64(attribute.Value));
            }
            else if (propertyInfo.PropertyType == typeof(Polygon))
            {
                propertyInfo.SetValue(obj, (attribute == null) ? null : attribute.Value.ToPolygon());
            }
            else if (propertyInfo.PropertyType == typeof(Rectangle))
            {
                propertyInfo.SetValue(obj, (attribute == null) ? Rectangle.Empty : attribute.Value.ToRectangle());
            }
            else if (propertyInfo.PropertyType == typeof(RectangleF))
            {
                propertyInfo.SetValue(obj, (attribute == null) ? RectangleF.Empty : attribute.Value.ToRectangleF());
            }
            else if (typeof(Script).IsAssignableFrom(propertyInfo.PropertyType))
            {
                // Unlike the other branches, a missing script attribute leaves the property
                // unchanged rather than clearing it.
                if ((attribute != null) && (attribute.Value != null))
                {
                    propertyInfo.SetValue(obj, GameSession.Current.ScriptLibrary.GetScript(attribute.Value));
                }
            }
            else if (propertyInfo.PropertyType == typeof(float))
            {
                propertyInfo.SetValue(obj, (attribute == null) ? 0 : XmlConvert.ToSingle(attribute.Value));
            }
            else if (propertyInfo.PropertyType == typeof(string))
            {
                propertyInfo.SetValue(obj, (attribute != null) ? attribute.Value : null);
            }
            else if (propertyInfo.PropertyType == typeof(Vector2))
            {
                propertyInfo.SetValue(obj, (attribute == null) ? Vector2.Zero : attribute.Value.ToVector2());
            }
        }

        /// <summary>
        /// Each branch skips the write when the value equals the default that Deserialize restores.
        /// Unlike Deserialize, which ignores unknown types, an unsupported type here throws.
        /// </summary>
        internal static void Serialize(PropertyInfo propertyInfo, object obj, PersistentPropertyBaseAttribute persistentProperty, XmlWriter output)
        {
            string storageName = persistentProperty.StorageName ?? propertyInfo.Name;
            // The name is written only when it differs from DefaultAnimationName, because the
            // reader falls back to that name when the attribute is absent.
            if (propertyInfo.PropertyType == typeof(SpriteAnimation))
            {
                SpriteAnimation animation = propertyInfo.GetValue(obj) as SpriteAnimation;
                if (animation != null)
                {
                    string defaultAnimationName = (obj as Entity).DefaultAnimationName;
                    if (animation.Name != defaultAnimationName)
                    {
                        output.WriteAttributeString(storageName, animation.Name);
                    }
                }

                return;
            }

            if (propertyInfo.PropertyType == typeof(bool))
            {
                object value = propertyInfo.GetValue(obj);
                bool serialize;
                // With a DefaultValue, anything different is written; for example, default true
                // and value false writes "false". Without one, the implied default is false, so
                // only true is written.
                if (persistentProperty.DefaultValue != null)
                {
                    serialize = !value.Equals(persistentProperty.DefaultValue);
                }
                else
                {
                    serialize = (bool)value == true;
                }

                if (serialize)
                {
                    output.WriteAttributeString(storageName, XmlConvert.ToString((bool)value));
                }
            }
            else if (propertyInfo.PropertyType == typeof(Color))
            {
                Color value = (Color)propertyInfo.GetValue(obj);
                if (value != Sprite.DefaultColor)
                {
                    output.WriteAttributeString(storageName, XmlConverterExtension.ToString(value));
                }
            }
            else if (typeof(Entity).IsAssignableFrom(propertyInfo.PropertyType))
            {
                Entity entity = propertyInfo.GetValue(obj) as Entity;
                // Transient entities and null references are not written, so on read GetEntity
                // receives null for them. Other references are stored by Name.
                if ((entity != null) && (!entity.IsTransient))
                {
                    output.WriteAttributeString(storageName, (entity != null) ? entity.Name : string.Empty);
                }
            }
            else if (typeof(Enum).IsAssignableFrom(propertyInfo.PropertyType))
            {
                // The enum value is unboxed to int, so the stored number is its integer value;
                // zero is omitted.
                int value = (int)propertyInfo.GetValue(obj);
                if (value != 0)
                {
                    output.WriteAttributeString(storageName, XmlConvert.ToString(value));
                }
            }
            else if (propertyInfo.PropertyType == typeof(int))
            {
                int value = (int)propertyInfo.GetValue(obj);
                if (value != 0)
                {
                    output.WriteAttributeString(storageName, XmlConvert.ToString(value));
                }
            }
            else if (propertyInfo.PropertyType == typeof(long))
            {
                long value = (long)propertyInfo.GetValue(obj);
                if (value != 0)
                {
                    output.WriteAttributeString(storageName, XmlConvert.ToString(value));
                }
            }
            else if (propertyInfo.PropertyType == typeof(Polygon))
            {
                Polygon value = (Polygon)propertyInfo.GetValue(obj);
                // Null and empty polygons are both omitted and both read back as null.
                if ((value != null) && (!value.IsEmpty))
                {
                    output.WriteAttributeString(storageName, XmlConverterExtension.ToString(value));
                }
            }
            else if (propertyInfo.PropertyType == typeof(Rectangle))
            {
                Rectangle value = (Rectangle)propertyInfo.GetValue(obj);
                if (value != Rectangle.Empty)
                {
                    output.WriteAttributeString(storageName, XmlConverterExtension.ToString(value));
                }
            }
            else if (propertyInfo.PropertyType == typeof(RectangleF))
            {
                RectangleF value = (RectangleF)propertyInfo.GetValue(obj);
                if (value != RectangleF.Empty)
                {
                    output.WriteAttributeString(storageName, XmlConverterExtension.ToString(value));
                }
            }
            else if (typeof(Script).IsAssignableFrom(propertyInfo.PropertyType))
            {
                // FullName is what Deserialize passes to ScriptLibrary.GetScript to find the
                // script again.
                Script value = propertyInfo.GetValue(obj) as Script;
                if (value != null)
                {
                    output.WriteAttributeString(storageName, value.FullName);
                }
            }
            else if (propertyInfo.PropertyType == typeof(float))
            {
                float value = (float)propertyInfo.GetValue(obj);
                if (value != 0)
                {
                    output.WriteAttributeString(storageName, XmlConvert.ToString(value));
                }
            }
            else if (propertyInfo.PropertyType == typeof(string))
            {
                string value = propertyInfo.GetValue(obj) as string;
                // Empty strings are omitted like null, so both come back as null.
                if ((value != null) && (value.Length > 0))
                {
                    output.WriteAttributeString(storageName, value ?? string.Empty);
                }
            }
            else if (propertyInfo.PropertyType == typeof(Vector2))
            {
                Vector2 value = (Vector2)propertyInfo.GetValue(obj);
                if (value != Vector2.Zero)
                {
                    output.WriteAttributeString(storageName, XmlConverterExtension.ToString(value));
                }
            }
            else
            {
                throw new InvalidOperationException("The property type cannot be serialized.");
            }
        }
    }
}
