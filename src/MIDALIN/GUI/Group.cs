namespace MIDALIN.GUI {
	/// <summary>
	/// The guide's sections; the Guide table's "Group" column holds these values.
	/// </summary>
	public enum Group {
		Lore = 0,
		Help = 1
	}
}
