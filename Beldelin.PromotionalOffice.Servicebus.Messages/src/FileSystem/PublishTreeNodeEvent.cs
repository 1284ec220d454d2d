/*
 * A message that names a file by its Guid, a target directory by its Guid and a database by
 * DatabaseIdentifier. It also records the creator's long id and a TargetType value. The full
 * constructor fills all five properties, and every property stays settable afterwards.
 */
using System;
using Beldelin.PromotionalOffice.Modules.FileSystem.Common;

namespace Beldelin.PromotionalOffice.Servicebus.Messages.FileSystem
{
    [Serializable]
    public class PublishTreeNodeEvent : IPromotionalOfficeServiceBusEvent
    {
        /// <summary>
        /// This public parameterless constructor leaves both Guids and DatabaseIdentifier at
        /// Guid.Empty and CreatorId at 0 until the properties are assigned.
        /// </summary>
        public PublishTreeNodeEvent()
        {
        }
        public PublishTreeNodeEvent(Guid databaseIdentifier, Guid targetDirectoryId, Guid fileId, long creatorId, TargetType targetType)
        {
            DatabaseIdentifier = databaseIdentifier;
            TargetDirectoryId = targetDirectoryId;
            FileId = fileId;
            CreatorId = creatorId;
            TargetType = targetType;
        }

        public Guid DatabaseIdentifier { get; set; }
        public Guid TargetDirectoryId { get; set; }
        public Guid FileId { get; set; }
        public long CreatorId { get; set; }
        public TargetType TargetType { get; set; }
    }
}
