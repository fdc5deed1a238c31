/*
 * Deep-copies an object by writing it with DataContractSerializer to an in-memory stream and
 * reading it back, offered as an extension method on any value.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace LanlaRo
{
    public static class ObjectCopier
    {
        public static T DeepClone<T>(this T original)
        {
            // The check is on the static type T, not the runtime type, and it runs before the null
            // test, so a null of a type that is not serializable still throws.
            if (!typeof(T).IsSerializable)
                throw new ArgumentException("The type you want to clone must be serializable.", "original");

            // Don't serialize a null object, simply return the default for that object
            if (ReferenceEquals(original, null))
                return default(T);

            // The serializer is built for the runtime type with an item limit of int.MaxValue and
            // object references preserved, so shared references and cycles are still shared in the
            // copy.
            var serializer = new DataContractSerializer(original.GetType(), null, int.MaxValue, false, true, null);
            using (Stream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, original);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
