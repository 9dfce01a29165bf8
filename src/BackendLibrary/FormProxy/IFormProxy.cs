using BackendLibrary.Backend.ModelFolder.Forms;

namespace BackendLibrary.FormProxy
{
    /// <summary>
    /// One form field as the screen shows it, with the answer typed into it.
    /// </summary>
    public interface IFormProxy
    {
        FormField GetField();
        string GetAnswer();
        void SetFocusToAnswer();
    }
}
