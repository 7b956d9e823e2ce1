public partial class Ficha {
	/// <summary>
	/// The texture index of tipo in the load order of Game.Start: 0-9, then + - * / =, anything else
	/// the blank tile (15).
	/// </summary>
	public int getIndex() {
		int i = "0123456789+-*/=".IndexOf(tipo);
		return i < 0 ? 15 : i;
	}
}
