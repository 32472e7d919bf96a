// Stand-in for FrameWork.Versions.Base.CLR's product description attribute (Desc_Attr): the product's native version layer is not here, and no product type carries one.
using System;

namespace Properties
{
    /// <summary>
    /// The product identifier text attached to a product type member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class Desc_Attr : Attribute
    {
        public Desc_Attr(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
