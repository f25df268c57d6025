/*
 * Test helpers that reach forms' private fields, properties and handlers by reflection and drive
 * the WinForms message loop. Click calls a handler the way an event would. AnsweringDialogs wraps
 * such a call with a timer that closes the modal forms it opens, and Pump runs queued messages
 * until a condition holds or time runs out. Mappings writes mapping rows through the program's
 * registry class and reloads Program.CPM, so a form opened next sees them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ProgRegData;

namespace ViatorCheckBT.Tests
{
    /// <summary>
    /// Reaches the forms' designer fields and handlers, and answers the modal boxes they open.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Covers public and non-public, instance and static members, since designer fields and
        /// handlers are private.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object target, string name)
        {
            // A Type may be passed to read a static member; the field is then read with a null
            // instance.
            Type type = target as Type ?? target.GetType();
            FieldInfo field = type.GetField(name, Any);
            if (field != null)
                return (T)field.GetValue(target is Type ? null : target);
            // Falls back to a property when no field has the name; if there is none, GetProperty
            // returns null and this call throws.
            return (T)type.GetProperty(name, Any).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            // Looks up only fields, on the runtime type of target.
            target.GetType().GetField(name, Any).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            try
            {
                // Looking up by name alone throws AmbiguousMatchException when the name is
                // overloaded.
                return target.GetType().GetMethod(name, Any).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception so tests see its real type, though its
                // stack trace is reset.
                throw e.InnerException;
            }
        }

        public static void Click(object form, string handler)
        {
            // Passes the form as sender and EventArgs.Empty, matching the (object, EventArgs)
            // handler signature.
            Call(form, handler, form, EventArgs.Empty);
        }

        /// <summary>
        /// Runs action while a timer closes every modal form it opens (message boxes included),
        /// and returns the texts those forms held.
        /// </summary>
        public static List<string> AnsweringDialogs(Action action, Func<Form, bool> ready = null)
        {
            List<string> seen = new List<string>();
            // A WinForms timer ticks on the UI thread, including inside the loop that ShowDialog
            // runs, so it fires while action is blocked in a dialog.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                try
                {
                    // Copied to a list first, because closing a form changes OpenForms during the
                    // loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (f.Modal && f.Visible && (ready == null || ready(f)))
                        {
                            seen.Add(f.Text + " " + string.Join(" ", Strings(f)));
                            // Setting DialogResult on a modal form ends its ShowDialog with
                            // Cancel.
                            f.DialogResult = DialogResult.Cancel;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are written out rather than thrown, so they never leave through the
                    // message loop.
                    Console.Error.WriteLine("AnsweringDialogs: " + e);
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Stops the timer even when action throws.
                timer.Stop();
                timer.Dispose();
            }
            return seen;
        }

        /// <summary>
        /// The string fields of a form's class, where a message box keeps its message.
        /// </summary>
        private static IEnumerable<string> Strings(Form f)
        {
            // Takes only instance string fields, skipping null values, in the order reflection
            // returns them.
            return f.GetType().GetFields(Any).Where(x => x.FieldType == typeof(string) && !x.IsStatic)
                .Select(x => (string)x.GetValue(f)).Where(s => s != null);
        }

        public static void Pump(Func<bool> until, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // The condition is tested first, so one that already holds returns at once without
            // pumping.
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Stores mappings (BT port, mapped port, aux port, enabled) the way the program does, then
        /// loads Program.CPM from the registry again.
        /// </summary>
        public static void Mappings(params object[] rows)
        {
            // Rows come in fours, so 8 values give n = 2; values past the last full group of four
            // are ignored.
            int n = rows.Length / 4;
            string[] bt = new string[n], mapped = new string[n], aux = new string[n];
            bool[] enabled = new bool[n];
            ProgramRegistryData.DEVICE_TYPE[] types = new ProgramRegistryData.DEVICE_TYPE[n];
            for (int i = 0; i < n; i++)
            {
                bt[i] = (string)rows[i * 4];
                mapped[i] = (string)rows[i * 4 + 1];
                aux[i] = (string)rows[i * 4 + 2];
                enabled[i] = (bool)rows[i * 4 + 3];
                // Every row is stored as a BTModem device.
                types[i] = ProgramRegistryData.DEVICE_TYPE.BTModem;
            }
            new ComFilterRegistryData(ComFilterRegistryData.SOFTWARE_KEY).FilterPorts(n, bt, mapped, aux, enabled, types);
            // A new mapping object is built so it loads the registry that was just written.
            Program.CPM = new COM_PORT_MAPPING();
        }
    }
}
