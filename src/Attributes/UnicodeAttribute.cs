/*
 * Tags properties only with a Unicode flag, which is true unless false is passed.
 */
namespace LanraTec.Data.Attributes
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    internal class UnicodeAttribute : Attribute
    {
        public UnicodeAttribute(bool unicode = true)
        {
            Unicode = unicode;
        }

        public bool Unicode { get; }
    }
}
