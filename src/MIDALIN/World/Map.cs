using System.Collections.Generic;

namespace MIDALIN.World {
	/// <summary>
	/// Base class for the game map.
	/// </summary>
	class Map {
		/// <summary>
		/// All locations that make up the map.
		/// </summary>
		List<Location> locations;
	}
}
