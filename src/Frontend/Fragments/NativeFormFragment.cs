/*
 * Lays out one text input per field of the current digital order's form and pairs each input with
 * its field in a proxy, so callers can read the typed answers or move focus to one. OnCreateView
 * fills the layout and the proxy list, and GetAnswers hands the proxies out.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Forms;
using BackendLibrary.FormProxy;

namespace Frontend.Fragments
{
    public class NativeFormFragment : Fragment
    {
        public enum Type
        {
            DigitalOrdering
        }

        private readonly List<IFormProxy> _answers = new List<IFormProxy>();
        private Type _type;

        public static NativeFormFragment NewInstance(Type type, WhenShow whenShow)
        {
            return new NativeFormFragment { _type = type };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = new LinearLayout(Activity);
            // Only the DigitalOrdering type has a form; with no form the loop below sees no fields
            // and the layout stays empty.
            var form = _type == Type.DigitalOrdering ? LpBackend.Instance.DOEngine.CurrentOrder.Form : null;
            foreach (var field in form?.Fields ?? Enumerable.Empty<FormField>())
            {
                var answer = (EditText) inflater.Inflate(Resource.Layout.form_field, root, false);
                answer.Hint = field.Title;
                // A field already answered shows its earlier answer again; otherwise the input
                // starts empty under the title hint.
                answer.Text = field.EnteredAnswer ?? "";
                root.AddView(answer);
                _answers.Add(new FieldProxy(field, answer));
            }
            return root;
        }

        public List<IFormProxy> GetAnswers()
        {
            // Returns a copy, so a caller can change its list without changing the fragment's own.
            return _answers.ToList();
        }

        /// <summary>
        /// Ties a form field to its input; the answer is read from the EditText at each call, so it
        /// reflects the latest typing.
        /// </summary>
        private class FieldProxy : IFormProxy
        {
            private readonly FormField _field;
            private readonly EditText _answer;

            public FieldProxy(FormField field, EditText answer)
            {
                _field = field;
                _answer = answer;
            }

            public FormField GetField() => _field;

            public string GetAnswer() => _answer.Text;

            public void SetFocusToAnswer() => _answer.RequestFocus();
        }
    }
}
