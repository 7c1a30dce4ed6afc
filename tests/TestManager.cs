using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace AlneNex.SlimKeys.Tests
{
    /// <summary>
    /// A HotKeyManager for tests of SDK classes that need one; it keeps hot keys in memory.
    /// </summary>
    internal class TestManager : HotKeyManager
    {
        public bool Registered;
        public List<string> Alerts = new List<string>();

        public override Color PrimaryBackColor { get { return Color.White; } }
        public override Color PrimaryGradientBackColor { get { return Color.LightGray; } }
        public override Color PrimaryForeColor { get { return Color.Black; } }
        public override Color AlternateBackColor { get { return Color.Blue; } }
        public override Color AlternateGradientBackColor { get { return Color.LightBlue; } }
        public override Color AlternateForeColor { get { return Color.White; } }
        public override Color CaptionBackColor { get { return Color.Navy; } }
        public override Color CaptionGradientBackColor { get { return Color.Blue; } }
        public override Color CaptionForeColor { get { return Color.White; } }
        public override Color ControlBackColor { get { return Color.White; } }
        public override Color ControlForeColor { get { return Color.Black; } }
        public override bool IsRegistered { get { return Registered; } }
        public override float WindowOpacity { get { return 1f; } }
        public override HotKey CreateHotKey(Keys key, Keys modifiers) { throw new NotSupportedException(); }
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler) { throw new NotSupportedException(); }
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler, bool silent) { throw new NotSupportedException(); }
        public override void RemoveHotKey(HotKey hotKey, HotKeyHandler handler) { throw new NotSupportedException(); }
        public override bool EditHandler(ref Keys key, ref Keys modifiers, HotKeyHandler handler) { return false; }
        public override void DisplayAlert(string title, string message) { Alerts.Add(title + ": " + message); }
        public override HotKeyHandlerProvider[] GetProviders(Type type) { return new HotKeyHandlerProvider[0]; }
        public override HotKeyHandlerProvider FindProvider(string verbName) { return null; }
        public override string MakeRelativePath(string filename) { return filename; }
        public override string MakeAbsolutePath(string filename) { return filename; }
    }

    internal class TestHotKey : HotKey
    {
        private readonly Keys m_key, m_modifiers;
        public TestHotKey(Keys key, Keys modifiers) { m_key = key; m_modifiers = modifiers; }
        public override Keys Key { get { return m_key; } }
        public override Keys Modifiers { get { return m_modifiers; } }
        public override bool Active { get { return true; } }
    }

    /// <summary>A manager that keeps the hot key each handler is added with.</summary>
    internal class BindingManager : TestManager
    {
        public Dictionary<HotKeyHandler, HotKey> Bound = new Dictionary<HotKeyHandler, HotKey>();
        public override HotKey CreateHotKey(Keys key, Keys modifiers) { return new TestHotKey(key, modifiers); }
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler) { Bound[handler] = hotKey; return true; }
        public override bool AddHotKey(HotKey hotKey, HotKeyHandler handler, bool silent) { return AddHotKey(hotKey, handler); }
        public override void RemoveHotKey(HotKey hotKey, HotKeyHandler handler) { Bound.Remove(handler); }
        public HotKeyHandler Handler(Keys key, Keys modifiers = Keys.None) { return Bound.Single(b => b.Value.Key == key && b.Value.Modifiers == modifiers).Key; }
    }

    /// <summary>
    /// What the tests share: controls, protected members reached by reflection, configuration XML,
    /// the program's settings, and the driver of modal dialogs (When, Answer and Run).
    /// </summary>
    internal static class Ui
    {
        /// <summary>A wait made by When: it acts once, on a form that matches.</summary>
        public class Step
        {
            public Func<Form, bool> Match;
            public Timer Timer;
            public bool Done;
        }

        private static readonly Type MessageBoxForm = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
        private static readonly List<Step> s_waiting = new List<Step>();
        private static readonly HashSet<Form> s_handled = new HashSet<Form>();
        private static Exception s_failure;

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
                foreach (Control control in new[] { child }.Concat(All(child)))
                    yield return control;
        }

        public static T Find<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true).Single(); }

        /// <summary>Calls a method the target does not make public, such as an On... event raiser.</summary>
        public static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }

        public static void Key(Control control, Keys keys) { Call(control, "OnKeyDown", new KeyEventArgs(keys)); }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>What save writes into a Handler element.</summary>
        public static XmlNode Save(Action<XmlWriter> save)
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("Handler");
                save(writer);
                writer.WriteEndElement();
            }
            return Xml(xml.ToString());
        }

        public static XmlNode Xml(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A setting as slimKEYS.exe.config gives it. Once System.Web's encoder is used (HtmlForm uses
        /// it), Mono keeps one AppSettings collection, read-only, which is opened for the setting; a
        /// null value removes it.
        /// </summary>
        public static void SetAppSetting(string key, string value)
        {
            System.Web.HttpUtility.HtmlEncode("");
            NameValueCollection settings = ConfigurationManager.AppSettings;
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false, null);
            if (value == null)
                settings.Remove(key);
            else
                settings[key] = value;
        }

        public static Step When<T>(Action<T> action) where T : Form { return When(f => true, action); }

        /// <summary>
        /// Waits, from a timer of its own (Mono does not run a timer again while its Tick runs, so
        /// the action may show further dialogs), for the newest visible form of type T that matches,
        /// was not handled yet and no earlier wait matches; then acts on it once. A failure closes
        /// the open forms and is rethrown by Run.
        /// </summary>
        public static Step When<T>(Func<T, bool> match, Action<T> action) where T : Form
        {
            Step step = new Step { Match = f => f is T && match((T)f), Timer = new Timer { Interval = 50 } };
            step.Timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !s_handled.Contains(f) && step.Match(f)
                    && !s_waiting.TakeWhile(w => w != step).Any(w => w.Match(f)));
                if (form == null)
                    return;
                step.Timer.Dispose();
                s_waiting.Remove(step);
                s_handled.Add(form);
                step.Done = true;
                try
                {
                    action((T)form);
                }
                catch (Exception ex)
                {
                    Fail(ex);
                }
            };
            s_waiting.Add(step);
            step.Timer.Start();
            return step;
        }

        /// <summary>Answers a message box: on Mono, a form of a private type.</summary>
        public static Step Answer(DialogResult result, string title = null)
        {
            return When<Form>(f => f.GetType() == MessageBoxForm && (title == null || f.Text == title), f => f.DialogResult = result);
        }

        /// <summary>
        /// Runs open while the steps (made by When or Answer) wait; then rethrows a step's failure and
        /// checks that each step acted. Dialogs still open after 15 s are closed, so a test fails
        /// instead of hanging.
        /// </summary>
        public static void Run(Action open, params Step[] steps)
        {
            Timer watchdog = new Timer { Interval = 15000 };
            watchdog.Tick += delegate
            {
                watchdog.Interval = 200;
                Fail(new TimeoutException("The dialogs stayed open."));
            };
            watchdog.Start();
            try
            {
                open();
            }
            finally
            {
                watchdog.Dispose();
                foreach (Step step in steps)
                {
                    step.Timer.Dispose();
                    s_waiting.Remove(step);
                }
                s_handled.RemoveWhere(f => f.IsDisposed);
                Exception failure = s_failure;
                s_failure = null;
                if (failure != null)
                    ExceptionDispatchInfo.Capture(failure).Throw();
            }
            Assert.All(steps, step => Assert.True(step.Done, "A dialog did not show."));
        }

        private static void Fail(Exception ex)
        {
            s_failure = s_failure ?? ex;
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).Reverse().ToArray())
            {
                if (form.Modal)
                    form.DialogResult = DialogResult.Cancel;
                else
                    form.Close();
            }
        }
    }
}
