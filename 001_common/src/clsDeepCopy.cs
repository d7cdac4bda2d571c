/*
 * Clones an object graph by binary-serializing it into a memory stream, rewinding, and
 * deserializing it. Every type in the graph must be serializable, or Serialize throws.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace common
{
    /// <summary>
    /// 参照型ディープコピークラス
    /// </summary>
    public class clsDeepCopy
    {
        public static T DeepCopy<T>(T target)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter serializer = new BinaryFormatter();
                serializer.Serialize(ms, target);
                ms.Position = 0;
                return (T)serializer.Deserialize(ms);
            }
        }
    }
}
