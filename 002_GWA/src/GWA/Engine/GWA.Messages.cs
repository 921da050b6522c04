namespace GWA.Engine
{
	/// <summary>
	/// Abstrakcyjna klasa typu komunikatu z engine do klienta.
	/// </summary>
	public abstract class Message
	{
		public string Msg = null;
		/// <summary>
		/// Format komunikatu - np. {0} - tresc. 
		/// </summary>
		public string Format = "{0}";

		public Message()
		{
		}
		public Message(string Msg)
		{
			this.Msg = Msg;
		}
		/// <summary>
		/// A null Msg prints as an empty string even when Format has surrounding text. Otherwise
		/// Msg fills {0}; for example, InfoMessage("x") prints "Informacja: x".
		/// </summary>
		public virtual string Print()
		{
			if (Msg == null) {
				return string.Empty;
			} else {
				return string.Format(Format, Msg);
			}
		}
	}

	/// <summary>
	/// Parametry komunikatu typu blad krytyczny.
	/// </summary>
	public class CriticalErrorMessage : Message
	{
		public CriticalErrorMessage(string Msg) : base(Msg)
		{
			// Subclasses replace Format after the base constructor stores Msg; Format is read only
			// when Print runs.
			Format = "<span style='background-color: #FF0000'>BŁĄD KRYTYCZNY: {0}</span>";
		}
	}

	/// <summary>
	/// Parametry komunikatu typu blad
	/// </summary>
	public class ErrorMessage : Message
	{

		public ErrorMessage(string Msg) : base(Msg)
		{
			Format = "<h6>{0}</h6>";
		}
	}

	/// <summary>
	/// Parametry komunikatu typu informacyjny
	/// </summary>
	public class InfoMessage : Message
	{
		public InfoMessage(string Msg) : base(Msg)
		{
			Format = "Informacja: {0}";
		}

	}

	/// <summary>
	/// Parametry komunikatu typu ostrzezenie
	/// </summary>
	public class WarningMessage : Message
	{

		public WarningMessage(string Msg) : base(Msg)
		{
			Format = "Ostrzeżenie: {0}";
		}
	}

}
