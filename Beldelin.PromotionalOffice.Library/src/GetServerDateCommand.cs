/*
 * Reads the current time where the CSLA data portal runs the command, so a client can use the
 * server's clock instead of its own.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models;


namespace Beldelin.PromotionalOffice.Library
{
    [Serializable]
    public class GetServerDateCommand : CommandBase<GetServerDateCommand>
    {
        #region Fields

        private readonly DateTime clientDate;
        private DateTime serverDate;

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so the command is created only through GetServerDate; clientDate is taken on
        /// the caller's side.
        /// </summary>
        private GetServerDateCommand()
        {
            clientDate = DateTime.Now;
        }

        #endregion

        #region Non-Static Methods

        /// <summary>
        /// Runs on the data portal side, so serverDate is the local DateTime.Now there.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            serverDate = DateTime.Now;
        }

        #endregion

        #region Static Methods

        public static DateTime GetServerDate()
        {
            #region Access Validation

            // no access check required

            #endregion

            try
            {
                var cmd = DataPortal.Execute(new GetServerDateCommand());
                // serverDate is read from the command that DataPortal.Execute returns, not from
                // the one passed in.
                return cmd.serverDate;
            }
            catch (Exception ex)
            {
                // Any failure, not only data portal errors, surfaces as
                // PromotionalOfficeServerException with the original exception kept as the inner
                // exception.
                throw new PromotionalOfficeServerException("The Service is not available", ex);
            }
        }

        #endregion
    }
}
