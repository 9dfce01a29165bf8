using System;
using BackendLibrary.UserInterface;

namespace TorriDor.Utils.UserInterface
{
    /// <summary>
    /// A row with a text button that runs Action.
    /// </summary>
    public class ButtonTextElement : IMainScreenElement
    {
        public ButtonTextElement(string text, EventHandler action)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; }
        public EventHandler Action { get; }

        public MainScreenElementType ElementType => MainScreenElementType.ButtonText;
    }
}
