/*
 * Exception thrown by StyleStore for failures it does not recover from, such as a missing font
 * file, a blank style name or a missing default style.
 */
using System;
namespace RenmeRen.DynamicHeadings
{
    [Serializable]
    public class DynamicHeadingException :
        System.Exception
    {
        public DynamicHeadingException(String message)
            : base(message)
        {
        }
        protected DynamicHeadingException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
