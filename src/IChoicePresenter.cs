namespace Logix5000.DataLog.ViewModel {
	/// <summary>
	/// A service which can provide a 
	/// localized representation of a language-neutral choice.
	/// </summary>
	public interface IChoicePresenter {
		/// <summary>
		/// Turns a language-neutral choice into text for display.
		/// </summary>
		string PresentChoice(Choice choice);
	}
}
