/*
 * Each test opens a connection manager and hands its Connection to command objects, which either
 * take their input in Execute or have it set as properties before ExecuteNonQuery, with results
 * read back from properties. Inserts hand back the creation time and the row version through out
 * parameters. Nodes get fresh GUIDs; the first two tests end by deleting their tree with
 * TreeNode_DeleteRecursive, and the copy test takes record ids from UniqueId.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem;
using Beldelin.PromotionalOffice.Library.Models.FileManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // The file store's SQL commands of the DataLayer (directories, files, links, tree nodes, partial
    // files, template directories), the copy of a record's files (BeldelinFileList.CopyFiles) and
    // the file-system fetches, which need the file store module the host program hands in.
    public class FileStoreTests
    {
        private static long UniqueId()
        {
            // The current ticks modulo 1000000000 give a value from 0 to 999999999 to serve as a
            // record id.
            return DateTime.Now.Ticks % 1000000000L;
        }

        [Fact]
        public void DirectoriesFilesAndLinksMakeATreeAndALinkedFileStays()
        {
            ClientStart.SignIn();
            using (var manager = Database.GetConnectionManager())
            {
                var connection = manager.Connection;
                Guid root = Guid.NewGuid(), sub = Guid.NewGuid(), file = Guid.NewGuid(), link = Guid.NewGuid();
                DateTime createdAt;
                byte[] timestamp;
                // Guid.Empty as parent makes this a top-level directory; createdAt and timestamp
                // are overwritten by every insert.
                new Directory_Insert(connection).Execute(root, Guid.Empty, "root", "files", 1, out createdAt, out timestamp);
                new Directory_Insert(connection).Execute(sub, root, "offers", "", 1, out createdAt, out timestamp);
                new File_Insert(connection).Execute(file, "offer.pdf", "", "store/offer.pdf", sub, 1234, 1, FileType.PdfDocument, "pdf", out timestamp, out createdAt);
                // The link sits in the root and points at the file in the subdirectory.
                new FileLink_Insert(connection).Execute(link, "offer link", "", root, file, 1, out createdAt, out timestamp);

                var isUnique = new TreeNode_IsUnique(connection) { ParentTreeNodeId = root, FolderName = "offers" };
                isUnique.ExecuteNonQuery();
                // IsUnique is false because a folder named "offers" already exists under the root.
                Assert.False(isUnique.IsUnique);
                // From the root the list holds the root and then its subdirectory.
                Assert.Equal(new[] { "root", "offers" }, new DirectoryList_GetList(connection).Execute(root, 5).Select(d => d.Name));
                Assert.Equal("offers", new Directory_GetById(connection).Execute(sub).Name);
                Assert.Equal("store/offer.pdf", new File_GetById(connection).Execute(file).DatastoreFileLocation);
                // Exactly one PDF node is found starting from the root, though the file lies one
                // level down in the subdirectory.
                Assert.Equal(FileType.PdfDocument, Assert.Single(new TreeNode_FindChildsByFileType(connection).Execute(root, FileType.PdfDocument)).FileType);
                // Listing the root shows the link as a linked file carrying the target's id and
                // size 1234.
                var linked = Assert.Single(new FileListGetList(connection).Execute(root).LinkedFileInfos);
                Assert.Equal(file, linked.TargetNodeId);
                Assert.Equal(1234, linked.FileSize);

                // A file with a link pointing at it cannot be deleted; once the link is gone the
                // delete reports one row, and a second delete of the same id throws.
                Assert.Throws<FileLinkInUseException>(() => new File_Delete(connection).Execute(file));
                new FileLink_Delete(connection).Delete(link);
                Assert.Equal(1, new File_Delete(connection).Execute(file));
                Assert.Throws<InvalidOperationException>(() => new File_Delete(connection).Execute(file));

                new TreeNode_DeleteRecursive(connection).Execute(root);
                var exists = new Directory_Exists(connection) { DirectoryId = sub };
                exists.ExecuteNonQuery();
                // The recursive delete of the root also removed the subdirectory.
                Assert.False(exists.DirectoryExists);
            }
        }

        [Fact]
        public void DirectoryIsRenamedOnlyWithItsRowVersionAndAPartialUploadIsMarked()
        {
            ClientStart.SignIn();
            using (var manager = Database.GetConnectionManager())
            {
                var connection = manager.Connection;
                Guid directory = Guid.NewGuid(), partial = Guid.NewGuid();
                DateTime createdAt;
                byte[] timestamp;
                new Directory_Insert(connection).Execute(directory, Guid.Empty, "drafts", "", 1, out createdAt, out timestamp);
                // The rename passes the row version returned by the insert, and NewTimestamp holds
                // the version the row gets.
                var rename = new Directory_Update(connection) { DirectoryId = directory, DirectoryName = "final", Timestamp = timestamp };
                rename.ExecuteNonQuery();
                Assert.Equal("final", new TreeNodeInfo_GetInfo(connection).Execute(directory).Name);
                Assert.Equal(rename.NewTimestamp, new TreeNode_GetById(connection) { TreeNodeId = directory }.Execute().Timestamp);
                // The row version read before the rename is stale now.
                Assert.ThrowsAny<Exception>(() => new Directory_Update(connection) { DirectoryId = directory, DirectoryName = "other", Timestamp = timestamp }.ExecuteNonQuery());

                // A partial entry is written with the PartialUpload flag set, while a file from
                // File_Insert starts without it until CreatePartialFile marks it.
                new TreeNode_CreatePartialFileEntry(connection).Execute(partial, directory, "scan.pdf", "", 1, FileType.PdfDocument, 99, "pdf", out createdAt);
                Assert.True(new TreeNode_GetById(connection) { TreeNodeId = partial }.Execute().PartialUpload);
                Guid file = Guid.NewGuid();
                new File_Insert(connection).Execute(file, "scan2.pdf", "", "store/scan2.pdf", directory, 99, 1, FileType.PdfDocument, "pdf", out timestamp, out createdAt);
                Assert.False(new TreeNode_GetById(connection) { TreeNodeId = file }.Execute().PartialUpload);
                new CreatePartialFile(connection) { FileId = file, CreatorId = 1 }.Execute();
                Assert.True(new TreeNode_GetById(connection) { TreeNodeId = file }.Execute().PartialUpload);
                new TreeNode_DeleteRecursive(connection).Execute(directory);
                // Deleting the directory also removed the partial entry inside it, so reading it
                // throws DataNotFoundException.
                Assert.Throws<DataNotFoundException>(() => new TreeNode_GetById(connection) { TreeNodeId = partial }.Execute());
            }
        }

        [Fact]
        public void RecordsDirectoryIsMadeFromItsTemplateAndItsFilesAreCopied()
        {
            ClientStart.SignIn();
            long tenderId = UniqueId(), indentId = UniqueId();
            Guid tenderDirectory;
            using (var manager = Database.GetConnectionManager())
            {
                var connection = manager.Connection;
                // The template copy returns the id of the tender's new directory, which the lookup
                // by record type and id finds again as an OfferDirectory.
                tenderDirectory = new TreeNode_CopyTemplateDirectory(connection).Execute(PrimaryReferenceType.Tender, tenderId);
                Assert.Equal(tenderDirectory, new TreeNode_GetFileSystemNode(connection).Execute(PrimaryReferenceType.Tender, tenderId).TreeNodeId);
                Assert.Equal(TreeNodeType.OfferDirectory, new TreeNode_GetById(connection) { TreeNodeId = tenderDirectory }.Execute().NodeType);
                DateTime createdAt;
                byte[] timestamp;
                new File_Insert(connection).Execute(Guid.NewGuid(), "drawing.png", "", "store/drawing.png", tenderDirectory, 10, 1, FileType.Image, "png", out timestamp, out createdAt);
            }

            // The copy gives the indent its own directory of type IndentDirectory, holding one
            // file entry that points at the same store location as the tender's file.
            BeldelinFileList.CopyFiles(PrimaryReferenceType.Tender, tenderId, PrimaryReferenceType.Indent, indentId);

            using (var manager = Database.GetConnectionManager())
            {
                var indentDirectory = new TreeNode_GetFileSystemNode(manager.Connection).Execute(PrimaryReferenceType.Indent, indentId);
                Assert.Equal(TreeNodeType.IndentDirectory, indentDirectory.NodeType);
                var copied = Assert.Single(new FileListGetList(manager.Connection).Execute(indentDirectory.TreeNodeId).FileInfos);
                Assert.Equal("store/drawing.png", new File_GetById(manager.Connection).Execute(copied.TreeNodeId).DatastoreFileLocation);
            }
        }

        [Fact]
        public void FileSystemFetchIsRefusedWithoutAFileStoreModule()
        {
            ClientStart.SignIn();
            // The module is resolved from POServiceProvider, which refuses a service nobody registered.
            Exception refused = Assert.ThrowsAny<Exception>(() => SupplierFileSystemCreator.GetAddressListCreator(Guid.NewGuid(), Supplier.NewSupplier()));
            // The resolution failure may be wrapped, so the inner exceptions are walked until a
            // ResolutionFailedException or the end of the chain; if none turns up, the cast below
            // fails the test.
            while (!(refused is Unity.ResolutionFailedException) && refused.InnerException != null)
                refused = refused.InnerException;
            // TypeRequested names the service that could not be resolved.
            Assert.Contains(nameof(IFileStoreModule), ((Unity.ResolutionFailedException)refused).TypeRequested);
        }
    }
}
