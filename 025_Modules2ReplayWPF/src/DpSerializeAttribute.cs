using System;
using System.Windows;
namespace Modules2.Replay.WPF
{        
    /// Simply with the presence of this attribute, dependency property will not be Serialized / recorded in macros.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]    
    public class DpNotRecordedAttribute : System.Attribute
    {
        public DpNotRecordedAttribute()
        {

        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class DpSerializeAttribute : System.Attribute
    {
        public DpSerializeAttribute()
        {

        }
    }
}
