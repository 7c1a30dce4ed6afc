using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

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
}
