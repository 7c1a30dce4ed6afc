/*
 * Edits two password schemes, a simple one and a complex one, side by side in one modal dialog.
 * ShowDialog copies each scheme's length and character-class flags into its own group of controls,
 * applies the manager's colors, and shows the form. It writes the control values back into the
 * same scheme objects only when the dialog ends with OK. The CheckedChanged handlers stop the
 * symbols and web-safe symbols boxes of one group from being checked together.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlneNex.SlimKeys.SlimLaunch
{
    internal class PasswordGenerationForm : BaseGradientForm
    {
        public PasswordGenerationForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// All three arguments are required. The schemes are changed in place and only on OK, so
        /// after Cancel the caller's objects are exactly as they were passed in.
        /// </summary>
        public DialogResult ShowDialog(HotKeyManager manager,
            PasswordScheme simpleScheme,
            PasswordScheme complexScheme)
        {
            if (manager == null)
            {
                throw new ArgumentNullException("manager");
            }
            if (simpleScheme == null)
            {
                throw new ArgumentNullException("simpleScheme");
            }
            if (complexScheme == null)
            {
                throw new ArgumentNullException("complexScheme");
            }
            // NumericUpDown rejects values outside its Minimum and Maximum (4 to 1024, set in
            // InitializeComponent), so a scheme length such as 2 throws here before the dialog
            // appears.
            this.SimpleLengthUpDown.Value = simpleScheme.Length;
            this.SimpleLowercasesCheck.Checked = simpleScheme.LowercaseLetters;
            this.SimpleUppercasesCheck.Checked = simpleScheme.UppercaseLetters;
            this.SimpleDigitsCheck.Checked = simpleScheme.Digits;
            this.SimpleSymbolsCheck.Checked = simpleScheme.Symbols;
            // Setting these boxes fires the exclusivity handlers. If a scheme has both Symbols and
            // WebSafeSymbols true, this later assignment unchecks Symbols, so web-safe wins.
            this.SimpleWebSafeSymbolsCheck.Checked = simpleScheme.WebSafeSymbols;
            this.ComplexLengthUpDown.Value = complexScheme.Length;
            this.ComplexLowercasesCheck.Checked = complexScheme.LowercaseLetters;
            this.ComplexUppercasesCheck.Checked = complexScheme.UppercaseLetters;
            this.ComplexDigitsCheck.Checked = complexScheme.Digits;
            this.ComplexSymbolsCheck.Checked = complexScheme.Symbols;
            this.ComplexWebSafeSymbolsCheck.Checked = complexScheme.WebSafeSymbols;
            manager.UpdateColors(this);
            // Calls the base parameterless ShowDialog. The OK and Cancel buttons end it through
            // their DialogResult values.
            if (this.ShowDialog() == DialogResult.OK)
            {
                // The cast cannot overflow because the spinner is limited to 4 to 1024.
                simpleScheme.Length = (int)this.SimpleLengthUpDown.Value;
                simpleScheme.LowercaseLetters = this.SimpleLowercasesCheck.Checked;
                simpleScheme.UppercaseLetters = this.SimpleUppercasesCheck.Checked;
                simpleScheme.Digits = this.SimpleDigitsCheck.Checked;
                simpleScheme.Symbols = this.SimpleSymbolsCheck.Checked;
                simpleScheme.WebSafeSymbols = this.SimpleWebSafeSymbolsCheck.Checked;
                complexScheme.Length = (int)this.ComplexLengthUpDown.Value;
                complexScheme.LowercaseLetters = this.ComplexLowercasesCheck.Checked;
                complexScheme.UppercaseLetters = this.ComplexUppercasesCheck.Checked;
                complexScheme.Digits = this.ComplexDigitsCheck.Checked;
                complexScheme.Symbols = this.ComplexSymbolsCheck.Checked;
                complexScheme.WebSafeSymbols = this.ComplexWebSafeSymbolsCheck.Checked;
                return DialogResult.OK;
            }
            // Any result other than OK is reported as Cancel.
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Checking one box clears its partner, but unchecking does nothing, so both may be left
        /// clear. The partner's handler then sees an unchecked box and stops, so the handlers never
        /// loop.
        /// </summary>
        private void SimpleSymbolsCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (this.SimpleSymbolsCheck.Checked)
            {
                this.SimpleWebSafeSymbolsCheck.Checked = false;
            }
        }

        private void SimpleWebSafeSymbolsCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (this.SimpleWebSafeSymbolsCheck.Checked)
            {
                this.SimpleSymbolsCheck.Checked = false;
            }
        }

        private void ComplexSymbolsCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ComplexSymbolsCheck.Checked)
            {
                this.ComplexWebSafeSymbolsCheck.Checked = false;
            }
        }

        private void ComplexWebSafeSymbolsCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ComplexWebSafeSymbolsCheck.Checked)
            {
                this.ComplexSymbolsCheck.Checked = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The labels take their text and layout from the form's resources. Both length spinners
        /// start at 4. OK and Cancel double as the form's AcceptButton and CancelButton, so Enter
        /// and Esc close it with those results.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PasswordGenerationForm));
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.label4 = new Label();
            this.SimpleLengthUpDown = new NumericUpDown();
            this.label3 = new Label();
            this.SimpleWebSafeSymbolsCheck = new CheckBox();
            this.SimpleSymbolsCheck = new CheckBox();
            this.SimpleDigitsCheck = new CheckBox();
            this.SimpleUppercasesCheck = new CheckBox();
            this.SimpleLowercasesCheck = new CheckBox();
            this.label2 = new Label();
            this.groupBox2 = new GroupBox();
            this.label5 = new Label();
            this.ComplexLengthUpDown = new NumericUpDown();
            this.label6 = new Label();
            this.ComplexWebSafeSymbolsCheck = new CheckBox();
            this.ComplexSymbolsCheck = new CheckBox();
            this.ComplexDigitsCheck = new CheckBox();
            this.ComplexUppercasesCheck = new CheckBox();
            this.ComplexLowercasesCheck = new CheckBox();
            this.label7 = new Label();
            this.okButton = new SlimKeysButton();
            this.cancelButton = new SlimKeysButton();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.SimpleLengthUpDown)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((ISupportInitialize)(this.ComplexLengthUpDown)).BeginInit();
            this.SuspendLayout();
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = Color.Transparent;
            this.label1.Name = "label1";
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.SimpleLengthUpDown);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.SimpleWebSafeSymbolsCheck);
            this.groupBox1.Controls.Add(this.SimpleSymbolsCheck);
            this.groupBox1.Controls.Add(this.SimpleDigitsCheck);
            this.groupBox1.Controls.Add(this.SimpleUppercasesCheck);
            this.groupBox1.Controls.Add(this.SimpleLowercasesCheck);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            //
            // label4
            //
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            //
            // SimpleLengthUpDown
            //
            resources.ApplyResources(this.SimpleLengthUpDown, "SimpleLengthUpDown");
            this.SimpleLengthUpDown.Maximum = new decimal(new int[] { 1024, 0, 0, 0 });
            this.SimpleLengthUpDown.Minimum = new decimal(new int[] { 4, 0, 0, 0 });
            this.SimpleLengthUpDown.Name = "SimpleLengthUpDown";
            this.SimpleLengthUpDown.Value = new decimal(new int[] { 4, 0, 0, 0 });
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            //
            // SimpleWebSafeSymbolsCheck
            //
            resources.ApplyResources(this.SimpleWebSafeSymbolsCheck, "SimpleWebSafeSymbolsCheck");
            this.SimpleWebSafeSymbolsCheck.Name = "SimpleWebSafeSymbolsCheck";
            this.SimpleWebSafeSymbolsCheck.UseVisualStyleBackColor = true;
            this.SimpleWebSafeSymbolsCheck.CheckedChanged += new EventHandler(this.SimpleWebSafeSymbolsCheck_CheckedChanged);
            //
            // SimpleSymbolsCheck
            //
            resources.ApplyResources(this.SimpleSymbolsCheck, "SimpleSymbolsCheck");
            this.SimpleSymbolsCheck.Name = "SimpleSymbolsCheck";
            this.SimpleSymbolsCheck.UseVisualStyleBackColor = true;
            this.SimpleSymbolsCheck.CheckedChanged += new EventHandler(this.SimpleSymbolsCheck_CheckedChanged);
            //
            // SimpleDigitsCheck
            //
            resources.ApplyResources(this.SimpleDigitsCheck, "SimpleDigitsCheck");
            this.SimpleDigitsCheck.Name = "SimpleDigitsCheck";
            this.SimpleDigitsCheck.UseVisualStyleBackColor = true;
            //
            // SimpleUppercasesCheck
            //
            resources.ApplyResources(this.SimpleUppercasesCheck, "SimpleUppercasesCheck");
            this.SimpleUppercasesCheck.Name = "SimpleUppercasesCheck";
            this.SimpleUppercasesCheck.UseVisualStyleBackColor = true;
            //
            // SimpleLowercasesCheck
            //
            resources.ApplyResources(this.SimpleLowercasesCheck, "SimpleLowercasesCheck");
            this.SimpleLowercasesCheck.Name = "SimpleLowercasesCheck";
            this.SimpleLowercasesCheck.UseVisualStyleBackColor = true;
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // groupBox2
            //
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.ComplexLengthUpDown);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.ComplexWebSafeSymbolsCheck);
            this.groupBox2.Controls.Add(this.ComplexSymbolsCheck);
            this.groupBox2.Controls.Add(this.ComplexDigitsCheck);
            this.groupBox2.Controls.Add(this.ComplexUppercasesCheck);
            this.groupBox2.Controls.Add(this.ComplexLowercasesCheck);
            this.groupBox2.Controls.Add(this.label7);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            //
            // label5
            //
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            //
            // ComplexLengthUpDown
            //
            resources.ApplyResources(this.ComplexLengthUpDown, "ComplexLengthUpDown");
            this.ComplexLengthUpDown.Maximum = new decimal(new int[] { 1024, 0, 0, 0 });
            this.ComplexLengthUpDown.Minimum = new decimal(new int[] { 4, 0, 0, 0 });
            this.ComplexLengthUpDown.Name = "ComplexLengthUpDown";
            this.ComplexLengthUpDown.Value = new decimal(new int[] { 4, 0, 0, 0 });
            //
            // label6
            //
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            //
            // ComplexWebSafeSymbolsCheck
            //
            resources.ApplyResources(this.ComplexWebSafeSymbolsCheck, "ComplexWebSafeSymbolsCheck");
            this.ComplexWebSafeSymbolsCheck.Name = "ComplexWebSafeSymbolsCheck";
            this.ComplexWebSafeSymbolsCheck.UseVisualStyleBackColor = true;
            this.ComplexWebSafeSymbolsCheck.CheckedChanged += new EventHandler(this.ComplexWebSafeSymbolsCheck_CheckedChanged);
            //
            // ComplexSymbolsCheck
            //
            resources.ApplyResources(this.ComplexSymbolsCheck, "ComplexSymbolsCheck");
            this.ComplexSymbolsCheck.Name = "ComplexSymbolsCheck";
            this.ComplexSymbolsCheck.UseVisualStyleBackColor = true;
            this.ComplexSymbolsCheck.CheckedChanged += new EventHandler(this.ComplexSymbolsCheck_CheckedChanged);
            //
            // ComplexDigitsCheck
            //
            resources.ApplyResources(this.ComplexDigitsCheck, "ComplexDigitsCheck");
            this.ComplexDigitsCheck.Name = "ComplexDigitsCheck";
            this.ComplexDigitsCheck.UseVisualStyleBackColor = true;
            //
            // ComplexUppercasesCheck
            //
            resources.ApplyResources(this.ComplexUppercasesCheck, "ComplexUppercasesCheck");
            this.ComplexUppercasesCheck.Name = "ComplexUppercasesCheck";
            this.ComplexUppercasesCheck.UseVisualStyleBackColor = true;
            //
            // ComplexLowercasesCheck
            //
            resources.ApplyResources(this.ComplexLowercasesCheck, "ComplexLowercasesCheck");
            this.ComplexLowercasesCheck.Name = "ComplexLowercasesCheck";
            this.ComplexLowercasesCheck.UseVisualStyleBackColor = true;
            //
            // label7
            //
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            //
            // okButton
            //
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.PressedBackColor = SystemColors.ButtonHighlight;
            //
            // cancelButton
            //
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.PressedBackColor = SystemColors.ButtonHighlight;
            //
            // PasswordGenerationForm
            //
            this.AcceptButton = this.okButton;
            this.AllowResize = false;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordGenerationForm";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)(this.SimpleLengthUpDown)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((ISupportInitialize)(this.ComplexLengthUpDown)).EndInit();
            this.ResumeLayout(false);
        }

        private IContainer components;
        private Label label1;
        private GroupBox groupBox1;
        private CheckBox SimpleDigitsCheck;
        private CheckBox SimpleUppercasesCheck;
        private CheckBox SimpleLowercasesCheck;
        private Label label2;
        private CheckBox SimpleWebSafeSymbolsCheck;
        private CheckBox SimpleSymbolsCheck;
        private Label label4;
        private NumericUpDown SimpleLengthUpDown;
        private Label label3;
        private GroupBox groupBox2;
        private Label label5;
        private NumericUpDown ComplexLengthUpDown;
        private Label label6;
        private CheckBox ComplexWebSafeSymbolsCheck;
        private CheckBox ComplexSymbolsCheck;
        private CheckBox ComplexDigitsCheck;
        private CheckBox ComplexUppercasesCheck;
        private CheckBox ComplexLowercasesCheck;
        private Label label7;
        private SlimKeysButton okButton;
        private SlimKeysButton cancelButton;
    }
}
