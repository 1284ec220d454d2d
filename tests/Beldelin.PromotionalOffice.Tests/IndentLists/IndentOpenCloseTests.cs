/*
 * Tests opening, closing and the open-in-client marking of indents against rows inserted straight
 * into the database. InsertIndent, NewIndentNumber and SavedCustomer set up data through
 * SecurityData.Execute and the Customer model. Each test signs in first, then calls the commands
 * and reads the result back through IndentSearchResultItem or raw SQL. Refusals are checked both
 * through the exception thrown and through the unchanged closed state.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.IndentLists
{
    // A closed indent is opened again (through its active revision) and closed with its events;
    // an indent that is neither deletable, calculated nor a sample is not closed, nor is one opened
    // whose storage location is inactive; an indent open in a client is shown with its user.
    public class IndentOpenCloseTests
    {
        // Indent rows are written straight into the database: a saved indent needs positions that
        // the indent positions code provides; these commands work on the stored rows only.
        internal static long InsertIndent(long customerId, long indentNumber, long successor, bool isClosed, int calculatedState, string storageLocation = "IsDefault = 1")
        {
            // storageLocation is pasted into the SQL as a WHERE condition, and the lowest matching
            // location id is used. A closed indent gets general status 2 and an open one 1. The
            // new id comes back through SCOPE_IDENTITY.
            return Convert.ToInt64(SecurityData.Execute(
                "INSERT INTO Indent (CustomerId, IndentNumber, IndentSuccessor, IsClosed, IndentGeneralStatusId, IndentCalculatedPositionStateId, IndentCategoriesId, StorageLocationId, DateInsert) " +
                "SELECT @CustomerId, @IndentNumber, @Successor, @IsClosed, @Status, @Calculated, 1, MIN(StorageLocationId), NOW() FROM StorageLocation WHERE " + storageLocation + "; SELECT SCOPE_IDENTITY()",
                "CustomerId", customerId, "IndentNumber", indentNumber, "Successor", successor, "IsClosed", isClosed, "Status", isClosed ? 2 : 1, "Calculated", calculatedState));
        }

        internal static long NewIndentNumber()
        {
            // Numbers start at 1,000,000,000 plus the absolute value of a random hash, so each
            // test works on its own indent number.
            return 1000000000L + Math.Abs(Guid.NewGuid().GetHashCode());
        }

        internal static long SavedCustomer()
        {
            // Gives the customer a unique name and a contact person's last name before saving, and
            // returns the saved customer's id.
            var customer = Customer.NewCustomer();
            customer.Name = "Indent list customer " + Guid.NewGuid().ToString("N").Substring(0, 8);
            customer.ContactPersons[0].LastName = "Meier";
            return customer.Save().CustomerId;
        }

        [Fact]
        public void ClosedIndentIsOpenedThroughItsActiveRevisionAndClosedWithItsEvents()
        {
            ClientStart.SignIn();
            long customerId = SavedCustomer(), number = NewIndentNumber();
            // Two revisions share one number: successor 1 marks the former revision, and 0 marks
            // the active one.
            long former = InsertIndent(customerId, number, 1, true, 14);
            long active = InsertIndent(customerId, number, 0, true, 14);
            // The active revision gets a position with closed manager data and a current custom
            // event, so the test can see opening and closing reach both.
            long positionId = Convert.ToInt64(SecurityData.Execute("INSERT INTO IndentPosition (IndentId) VALUES (@Id); SELECT SCOPE_IDENTITY()", "Id", active));
            SecurityData.Execute("INSERT INTO IndentManagerPositionData (IndentManagerPositionDataId, IndentPositionId, IsClosed) VALUES (UUID(), @Id, 1)", "Id", positionId);
            SecurityData.Execute("INSERT INTO IndentAssignedCustomEvent (IndentId, Name, ShouldBeCompletedDate, IsCurrent) VALUES (@Id, 'Call', NOW(), 1)", "Id", active);

            // Opening is asked through the former revision's id, but it is the active revision
            // that becomes open, with status 1, its position data reopened and the indent
            // closable.
            Indent.OpenIndent(former);
            var item = IndentSearchResultItem.GetByIndentId(active);
            Assert.False(item.IsClosed);
            Assert.Equal(1L, item.IndentGeneralStatusId);
            Assert.Equal(0L, Convert.ToInt64(SecurityData.Execute("SELECT IsClosed FROM IndentManagerPositionData WHERE IndentPositionId = @Id", "Id", positionId)));
            Assert.True(item.IsClosable);

            // Closing with true sets status 2 and marks the custom event complete.
            CloseIndentsCommand.Execute(new List<IndentSearchResultItem> { item }, true);
            item = IndentSearchResultItem.GetByIndentId(active);
            Assert.True(item.IsClosed);
            Assert.Equal(2L, item.IndentGeneralStatusId);
            Assert.Equal(1L, Convert.ToInt64(SecurityData.Execute("SELECT IsComplete FROM IndentAssignedCustomEvent WHERE IndentId = @Id", "Id", active)));
        }

        [Fact]
        public void IndentIsNotClosedOrOpenedWhenItsStateOrStorageLocationRefuses()
        {
            ClientStart.SignIn();
            long customerId = SavedCustomer();
            // Calculated state 13 leaves the indent not closable; the refusal arrives as a
            // ClosingIndentsException around a Csla DataPortalException whose business exception
            // is NotClosableException.
            long open = InsertIndent(customerId, NewIndentNumber(), 0, false, 13);
            var item = IndentSearchResultItem.GetByIndentId(open);
            var error = Assert.Throws<ClosingIndentsException>(() => CloseIndentsCommand.Execute(new List<IndentSearchResultItem> { item }, false));
            Assert.IsType<NotClosableException>(Assert.IsType<Csla.DataPortalException>(error.InnerException).BusinessException);
            Assert.False(IndentSearchResultItem.GetByIndentId(open).IsClosed);

            // An inactive storage location is added, so the next indent can be placed on one.
            SecurityData.Execute("INSERT INTO StorageLocation (Name, IsActiv, IsDefault, IsBase) VALUES ('Closed store', 0, 0, 1)");
            long closed = InsertIndent(customerId, NewIndentNumber(), 0, true, 14, "IsActiv = 0");
            // Opening is refused with the message "StorageLocationIsNotActiv", and the indent
            // stays closed.
            var refused = Assert.Throws<InvalidOperationException>(() => Indent.OpenIndent(closed));
            Assert.Equal("StorageLocationIsNotActiv", refused.Message);
            Assert.True(IndentSearchResultItem.GetByIndentId(closed).IsClosed);
        }

        [Fact]
        public void IndentOpenInClientShowsItsUserUntilClosedInClient()
        {
            ClientStart.SignIn();
            long indentId = InsertIndent(SavedCustomer(), NewIndentNumber(), 0, false, 0);
            // An indent that was never marked has no open-in-client data.
            Assert.Null(GetIndentOpenInClientDataCommand.Execute(indentId));

            // The returned Guid identifies the mark, and it alone is passed to clear it; while
            // marked, the signed-in user's full name is shown.
            Guid mark = MarkIndentOpenInClientCommand.Execute(indentId);
            Assert.Equal("Administrator Administrator", GetIndentOpenInClientDataCommand.Execute(indentId).UserFullName);

            MarkIndentClosedInClientCommand.Execute(mark);
            Assert.Null(GetIndentOpenInClientDataCommand.Execute(indentId));
        }
    }
}
