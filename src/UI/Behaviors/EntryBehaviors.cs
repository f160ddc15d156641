using Xamarin.Forms;

namespace BasicApp.UI.Behaviors
{
    // The entry keeps at most MaxLength characters.
    public class EntryLengthBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += (sender, e) =>
            {
                if (e.NewTextValue?.Length > MaxLength)
                    entry.Text = e.NewTextValue.Substring(0, MaxLength);
            };
        }
    }

    // What is typed becomes upper case.
    public class UppercaseEntryBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            // Set only when it changes: Xamarin.Forms queues a set made while Text changes, so an
            // unconditional one would bring back a text that the length behaviour has cut.
            entry.TextChanged += (sender, e) =>
            {
                if (e.NewTextValue != e.NewTextValue?.ToUpperInvariant())
                    entry.Text = e.NewTextValue.ToUpperInvariant();
            };
        }
    }
}
