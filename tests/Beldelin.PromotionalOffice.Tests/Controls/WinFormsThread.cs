using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Beldelin.PromotionalOffice.Tests.Start;

namespace Beldelin.PromotionalOffice.Tests.Controls
{
    // Runs a test body on its own STA thread, as a client's UI thread, after the client start-up.
    // The thread runs in en-US: the controls take their language from the culture, and the
    // invariant culture of the POSIX "C" locale names none.
    internal static class WinFormsThread
    {
        public static void Run(Action body)
        {
            _ = ClientStart.Context;
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(1)))
                throw new TimeoutException("The UI thread did not finish.");
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        // Hands the first visible form that matches to act once it is open, from the message loop
        // of a modal dialog; act closes it.
        public static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null)
                    return;
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in AllControls(control))
                    yield return child;
            }
        }

        // Raises an event of a control as the mouse or the focus raise it (OnClick, OnMouseDown,
        // OnValidating...).
        public static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }
    }
}
