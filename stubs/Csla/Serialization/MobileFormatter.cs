// Replacement for CSLA written for this project: the formatter business objects are copied with.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Csla.Serialization
{
    /// <summary>Serializes object graphs of [Serializable] business objects.</summary>
    public static class MobileFormatter
    {
        public static void Serialize(Stream stream, object graph) => new BinaryFormatter().Serialize(stream, graph);

        public static object Deserialize(Stream stream) => new BinaryFormatter().Deserialize(stream);

        /// <summary>A deep copy of the graph.</summary>
        public static object Clone(object graph)
        {
            using (var buffer = new MemoryStream())
            {
                Serialize(buffer, graph);
                buffer.Position = 0;
                return Deserialize(buffer);
            }
        }
    }
}
