using UnityEngine;

namespace MIDALIN.World {
	/// <summary>
	/// A single point on the <see cref="Map"/>.
	/// </summary>
	class Location {
		/// <summary>
		/// Position, label and description of one map point.
		/// </summary>
		private Vector2 position;
		private string label;
		private string description;
	}
}
