/*
 * Runs TreeNode_FindChildsByFileType for a directory id and file type, and collects every returned
 * row as an IFileInfo built by FileListGetList.SqlFileInfo.
 */
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Csla.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class TreeNode_FindChildsByFileType : SqlCommand
    {
        private SqlParameter directoryIdParameter;
        private SqlParameter fileTypeIdParameter;

        public TreeNode_FindChildsByFileType(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "TreeNode_FindChildsByFileType";
            CommandType = CommandType.StoredProcedure;

            directoryIdParameter = Parameters.Add("DirectoryId", SqlType.UniqueIdentifier);
            fileTypeIdParameter = Parameters.Add("FileTypeId", SqlType.Int);
        }

        public IEnumerable<IFileInfo> Execute(Guid searchDirectory, FileType fileType)
        {
            directoryIdParameter.Value = searchDirectory;
            fileTypeIdParameter.Value = fileType;

            List<IFileInfo> fileList = new List<IFileInfo>();
            using (SafeDataReader dataReader = this.ExecuteSafeReader())
            {
                // The do-while loop walks every result set the procedure returns, not just the
                // first, so rows from all of them land in one list. When no rows come back at all,
                // the list is empty. Each object is built while its row is current, before the
                // reader moves on.
                do
                {
                    while (dataReader.Read())
                    {
                        fileList.Add(new FileListGetList.SqlFileInfo(dataReader));
                    }
                }
                while (dataReader.NextResult());
            }

            return fileList;
        }
    }
}
