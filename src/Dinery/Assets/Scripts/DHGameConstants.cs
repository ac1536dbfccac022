using Localization;

namespace BriroVia
{
	/// <summary>
	/// Names of the diner's holders, types, states and events, as the house data writes them.
	/// </summary>
	internal static class DHGameConstants
	{
		// values the interactions write or count on an object
		public const string kSCENDEMO_ATTR_MUSTARD = "mustard";
		public const string kSCENDEMO_ATTR_KETCHUP = "_ketchup";
		public const string kSCENDEMO_ATTR_BASKET = "basket";
		public const string kSOY_CONSUMED = "soy_consumed";
		public const string kSCENDEMO_ATTR_FRONT = "in_front";
		public const string kSPATULA_GOTONE = "got_one";

		// object types
		public static readonly string kSCENDEMO_ATTR_BOWL = ResourceStrings.DecryptResourceString(28688);
		public static readonly string kSCENDEMO_VALUE_PLATE = ResourceStrings.DecryptResourceString(28464);
		public const string kCARTON_NODE = "carton";
		public const string kSCENDEMO_RESOURCE_KEY_JAR = "jar";
		public const string kSCENDEMO_ATTR_SUSHI = "sushi";
		public const string kSCENDEMO_ATTR_NOODLE = "noodle";
		public const string kSCENDEMO_ATTR_KNIFE = "knife";
		public const string kSCENDEMO_ATTR_FORK = "fork";

		// object names
		public const string kSUSHIO_NODE = "sushitray";

		// states and position states
		public static readonly string kSCENDEMO_VALUE_POSITION_MOVING = ResourceStrings.DecryptResourceString(5942);
		public const string kSCENDEMO_ATTR_HELD = "held";
		public const string kSCENDEMO_VALUE_POSITION_BACK = "back";
		public const string kSCENDEMO_ATTR_FILLABLE = "fillable";
		public const string kNOODLES_NODE = "noodles";

		// holding places
		public const string kBOWL_NODE = "bowl";
		public const string kSCENDEMO_RESOURCE_KEY_BOWL = "bowls";
		public const string kSCENDEMO_RESOURCE_KEY_PAPER = "paper_cup";
		public const string kSCENDEMO_ATTR_BOX_NODE = "box";
		public static readonly string kTRAY_NODE = ResourceStrings.DecryptResourceString(30578);
		public const string kSAUCER_NODE = "saucer";
		public const string kSPATULA_NODE = "spatula";

		// room events
		public const string kBOX_NODE = "noodle_box";
		public const string kSCENDEMO_ATTR_SOY = "soy";
	}
}
