using System.IO;

namespace Beldelin.PromotionalOffice.Common.Extensions
{
    internal static class StreamExtensions
    {
        /// <summary>
        /// Copies the stream from its current position to the end into the output.
        /// </summary>
        public static void Copy(this Stream input, Stream output)
        {
            input.CopyTo(output);
        }
    }
}
