using System.Text.RegularExpressions;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Describes one slot of a mask: the character it holds, whether the user may edit it, and the
    /// pattern an entered character must match.
    /// </summary>
    public class LiteralDescriptor
    {
        /// <summary>
        /// Gets or sets whether the user may enter a character into the slot. A fixed slot holds
        /// its literal.
        /// </summary>
        public bool CanEdit { get; set; }

        /// <summary>
        /// Gets or sets the character the slot holds.
        /// </summary>
        public char Character { get; set; }

        /// <summary>
        /// Gets or sets the pattern (a regular expression) an entered character must match. A
        /// single character other than "." stands for itself.
        /// </summary>
        public string Regex { get; set; }

        /// <summary>
        /// Returns whether the character may stand in the slot: an editable slot tests its pattern,
        /// a fixed slot takes only its literal.
        /// </summary>
        /// <param name="c">The character.</param>
        public bool Match(char c)
        {
            if (!this.CanEdit)
            {
                return c == this.Literal;
            }
            if (string.IsNullOrEmpty(this.Regex))
            {
                return false;
            }
            if (this.Regex.Length == 1 && this.Regex != ".")
            {
                return c.ToString() == this.Regex;
            }
            return System.Text.RegularExpressions.Regex.IsMatch(c.ToString(), "^(?:" + this.Regex + ")$");
        }

        /// <summary>
        /// Returns the character the slot shows for the given one: the character itself in an
        /// editable slot, the literal in a fixed slot.
        /// </summary>
        /// <param name="c">The character.</param>
        public char GetCorrectChar(char c)
        {
            return this.CanEdit ? c : this.Literal;
        }

        /// <summary>
        /// The literal of a fixed slot: the character of its pattern, or the character it holds.
        /// </summary>
        private char Literal
        {
            get { return string.IsNullOrEmpty(this.Regex) ? this.Character : this.Regex[0]; }
        }

        /// <summary>
        /// Returns a copy of the descriptor.
        /// </summary>
        public LiteralDescriptor Clone()
        {
            return (LiteralDescriptor)this.MemberwiseClone();
        }
    }
}
