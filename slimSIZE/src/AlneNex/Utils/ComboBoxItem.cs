using System;

namespace AlneNex.Utils {
    /// <summary>
    /// A simple class that holds both a value and text representing that value.
    /// This class simply overrides ToString() to make it easier to use when 
    /// assining itemsources.
    /// <remarks>Needs to be here to support .Net 3.5</remarks>
    /// </summary>
    /// <typeparam name="ValueType"></typeparam>
    internal class ComboBoxItem<ValueType> {
        /// <summary>
        /// Both fields are set only in the constructor and have no setters, so an item's text and
        /// value never change after it is built.
        /// </summary>
        private string m_text;
        private ValueType m_value;

        /// <summary>
        /// Constructor that takes both text and value.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        public ComboBoxItem(string text, ValueType value) {
            m_text = text;
            m_value = value;
        }

        /// <summary>
        /// The text representing the value.
        /// </summary>
        public string Text {
            get {
                return m_text;
            }
        }

        /// <summary>
        /// The value itself.
        /// </summary>
        public ValueType Value {
            get {
                return m_value;
            }
        }

        /// <summary>
        /// Windows Forms list controls show an item's ToString() result when no DisplayMember is
        /// set, so this override is what makes the entry appear as its text. A null text makes the
        /// returned value null as well.
        /// </summary>
        public override string ToString() {
            return m_text;
        }
    }
}
