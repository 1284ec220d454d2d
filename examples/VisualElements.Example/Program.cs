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
    // once shown and exits.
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
                form.Shown += (sender, e) => form.BeginInvoke(new Action(() =>
                {
                    using (var bitmap = new Bitmap(form.Width, form.Height))
                    {
                        form.DrawToBitmap(bitmap, new Rectangle(Point.Empty, form.Size));
                        bitmap.Save(args[1]);
                    }
                    form.Close();
                }));
            }
            Application.Run(form);
        }
    }
}
