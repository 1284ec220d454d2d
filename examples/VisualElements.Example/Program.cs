using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Module.Translator;

namespace VisualElements.Example
{
    // Starts as a client program does (a client application context with a translator and the
    // library's units) and shows ExampleForm. The controls take their language from the culture;
    // under the POSIX "C" locale Mono's culture is the invariant one, which names no language, so
    // the example then runs in English. With "--screenshot file.png" it saves the window
    // as shown on screen and exits.
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var context = new ClientApplicationContext("VisualElements.Example");
            context.Services.RegisterInstance(typeof(ITranslatorModule), new DummyTranslator());
            context.Services.RegisterInstance(typeof(IUnitDataAccess), new UnitDataAccessDatabase());
            DefaultApplicationContext.SetContext(context);
            DefaultBusinessRulesContext.SetContext(context);

            if (CultureInfo.CurrentCulture.Name.Length == 0)
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");

            Application.EnableVisualStyles();
            var form = new ExampleForm();
            if (args.Length == 2 && args[0] == "--screenshot")
            {
                // Once the window has painted, the screen under it is saved.
                var timer = new System.Windows.Forms.Timer { Interval = 1000 };
                timer.Tick += (sender, e) =>
                {
                    timer.Stop();
                    using (var bitmap = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                    {
                        using (Graphics graphics = Graphics.FromImage(bitmap))
                            graphics.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, form.ClientSize);
                        bitmap.Save(args[1]);
                    }
                    form.Close();
                };
                form.Shown += (sender, e) => timer.Start();
            }
            Application.Run(form);
        }
    }
}
