/*
 * Wraps one main-screen element as a row of the cards adapter.
 */
using BackendLibrary.UserInterface;

namespace Frontend.Helpers
{
	public class AdapterItem
	{
		public AdapterItem(IMainScreenElement element)
		{
			Element = element;
		}

		public IMainScreenElement Element { get; }
	}
}
