/*
 * Wraps an enum value so list controls display it by its DisplayName attribute text. _GET_TAG_LIST
 * builds one wrapper per declared member, in Enum.GetValues order.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using System.Windows.Markup;
using System.Windows.Controls;


namespace Application.WorkspaceDesigner
{
    public class EnumItem<T> where T : Enum
    {
        public T Value { get; }

        public EnumItem(T value) { Value = value; } 
        
        public static List<EnumItem<T>> _GET_TAG_LIST()
        {
            var result = new List<EnumItem<T>>() ;

            foreach (T value in Enum.GetValues(typeof(T)))
            {
                result.Add(new EnumItem<T>(value));
            }
            return result;
        }

        /// <summary>
        /// Reads any other StringAttribute subtype attached to the wrapped member, through
        /// StringAttribute.GetAttributeValue.
        /// </summary>
        public string GetStringAttributeValue<Q>() where Q : StringAttribute { return StringAttribute.GetAttributeValue<Q, T>(Value); }
        public override string ToString() { return StringAttribute.GetAttributeValue<DisplayName, T>(Value); }
    }
}
