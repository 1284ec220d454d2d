/*
 * Deletes a file link through the FileLink_Delete procedure, using the link's tree node id. Also
 * declares FileLinkInUseException, a serializable exception with the usual constructors, for a
 * link that is in use.
 */
using System;
using System.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    [Serializable]
    public class FileLinkInUseException : Exception
    {
        public FileLinkInUseException() { }
        public FileLinkInUseException(string message) : base(message) { }
        public FileLinkInUseException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The serialization constructor lets the exception be rebuilt when it crosses a
        /// serialization boundary.
        /// </summary>
        protected FileLinkInUseException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Deletes a filelink from the system
    /// </summary>
    public class FileLink_Delete : SqlCommand
    {
        private readonly SqlParameter fileLinkIdParameter;

        public FileLink_Delete(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "FileLink_Delete";
            CommandType = CommandType.StoredProcedure;

            // The procedure parameter is named TreeNodeId, so the file link id passed to Delete is
            // sent under that name.
            fileLinkIdParameter = new SqlParameter("TreeNodeId", SqlType.UniqueIdentifier);
            Parameters.Add(fileLinkIdParameter);
        }

        public void Delete(Guid fileLinkId)
        {
            fileLinkIdParameter.Value = fileLinkId;
            // The affected-row count is discarded, so deleting an id that matches nothing gives no
            // signal here.
            this.ExecuteNonQuery();
        }
    }
}
