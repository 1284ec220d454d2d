/*
 * Sends an email through an Outlook COM add-in. OutlookHelper creates a short-lived OutlookImpl
 * for each send. That OutlookImpl attaches to a running Outlook or starts one, finds the add-in by
 * name in Outlook's COM add-in collection and waits for the add-in's automation object. It then
 * calls SendNewEmail on that object by late binding, passing the Email. Failures are raised as
 * InvalidOperationException whose message is a translation key, which OutlookHelper turns into a
 * localized error box. Disposing releases the COM references, and it quits Outlook only when this
 * instance started it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Client.OfficeUtils
{
    internal class OutlookImpl : IDisposable
    {
        private const string OutlookProgId = "Outlook.Application";
        private const string OutlookModuleName = "ZenteVel.AddinModule";

        private readonly _Application app;
        private readonly Microsoft.Office.Core.COMAddIn addin;
        private readonly object module;
        private readonly Microsoft.Office.Core.COMAddIns addins;
        /// <summary>
        /// Cleared when an already running Outlook is attached, so Dispose leaves the user's
        /// session open. It stays true when Outlook is created here.
        /// </summary>
        private readonly bool canQuit = true;

        public OutlookImpl()
        {
            Type olType = Microsoft.Office.Core.ComRuntime.GetTypeFromProgID(OutlookProgId);

            if (olType != null)
            {
                // Attaching fails when Outlook is not running, and the exception is swallowed so
                // the code falls through to starting a new instance.
                try
                {
                    app = Microsoft.Office.Core.ComRuntime.GetActiveObject(OutlookProgId) as _Application;

                    if (app != null)
                        canQuit = false;
                }
                catch (Exception)
                {

                }

                try
                {
                    if (app == null)
                        app = Activator.CreateInstance(olType) as _Application;
                }
                catch (Exception)
                {

                }

                if (app == null)
                {
                    throw new InvalidOperationException("CannotStartOutlook");
                }
                try
                {
                    addins = app.COMAddIns;
                }
                catch
                {
                    throw new InvalidOperationException("CannotAccessOutlookComAddins");
                }

                // When the collection or the add-in entry is null, module stays null and the
                // constructor still succeeds, and SendEmail reports that case.
                if (addins != null)
                {
                    object item = OutlookModuleName;
                    try
                    {
                        addin = addins.Item(ref item);
                    }
                    catch
                    {
                        throw new InvalidOperationException("ComAddinIsNotRegistered");
                    }
                    if (addin != null)
                    {
                        if (!addin.Connect)
                        {
                            throw new InvalidOperationException("ComAddinIsNotEnabled");
                        }
                        // The add-in may publish its object some time after connecting. So
                        // addin.Object is reread in a tight loop until it is non-null or more than
                        // 30 seconds have passed since pollStart.
                        DateTime pollStart = DateTime.Now;
                        do
                        {
                            module = addin.Object;
                            if ((DateTime.Now - pollStart).TotalSeconds > 30)
                            {
                                throw new InvalidOperationException("ConnectionToOutlookTimedOut");
                            }
                        } while (module == null);
                    }
                }
            }
        }

        public void Dispose()
        {
            if (addin != null)
                Microsoft.Office.Core.ComRuntime.ReleaseComObject(addin);
            if (addins != null)
                Microsoft.Office.Core.ComRuntime.ReleaseComObject(addins);
            if (app != null)
            {
                try
                {
                    // Any error while quitting or releasing app is swallowed.
                    if (canQuit)
                        app.Quit();

                    Microsoft.Office.Core.ComRuntime.ReleaseComObject(app);
                }
                catch (Exception)
                {

                }
            }

        }

        public void SendEmail(Email email)
        {
            // app can be null here only when the Outlook ProgID was not found, because otherwise
            // the constructor would have thrown. Any other null module means the add-in was not
            // resolved.
            if (module == null)
                throw new InvalidOperationException(app == null ? "CannotStartOutlook" : "ComAddinIsNotRegistered");
            // The add-in object is late-bound, so SendNewEmail is looked up by name at run time
            // and receives the Email as its only argument.
            module.GetType().InvokeMember("SendNewEmail", System.Reflection.BindingFlags.InvokeMethod, null, module, new object[] { email });
        }
    }
    public class OutlookHelper
    {
        private static readonly bool outlookAddinInstalled;

        /// <summary>
        /// Runs once per process and records whether the add-in's ProgID is registered. SendEmail
        /// does not consult this flag.
        /// </summary>
        static OutlookHelper()
        {
            Type olType = Microsoft.Office.Core.ComRuntime.GetTypeFromProgID("ZenteVel.AddinModule", false);
            outlookAddinInstalled = (olType != null);
        }

        public void SendEmail(Email email)
        {
            try
            {
                // A new OutlookImpl is built and disposed for every send, so no COM references are
                // held between calls.
                using (OutlookImpl impl = new OutlookImpl())
                {
                    impl.SendEmail(email);
                }
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is handled. Its message is one of the keys thrown
                // by OutlookImpl and is translated below a general heading, and other exceptions
                // propagate.
                var translator = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                var messageBoxText = new System.Text.StringBuilder();
                messageBoxText.AppendLine(translator.GetLanguageString("ErrorInConnectionToOutlook"));
                messageBoxText.AppendLine(translator.GetLanguageString(ex.Message));
                MessageBox.Show(messageBoxText.ToString(), translator.GetLanguageString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static bool OutlookAddinInstalled
        {
            get { return outlookAddinInstalled; }
        }
    }
}
