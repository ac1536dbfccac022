using Dictionaries;
using ExtensionMethods;
using GameItems;
using Localization;

namespace Interactive
{
	/// <summary>
	/// One interaction rule of an object (an entry of its interactions list): the Interactions method it runs and when.
	/// The older version kept the same rule as DHInteraction.
	/// </summary>
	internal class ProfileRecord
	{
		// action: the name of the Interactions method
		private string identifier;
		// subject: the rule's own object is the one acted on, so the two objects swap places in the call
		private bool isEnabled;
		// moving: the rule fires while the other object is dragged over this one, not when it is dropped
		private bool isLocked;
		// collision: the rule fires when two physics bodies touch
		private bool isLoaded;
		// continuous: the rule runs every frame while the objects stay together
		private bool isFavorite;
		// place: the rule decides where a dropped object lands (with its <action>_test method)
		private bool isSelected;
		// always
		private bool isHidden;
		// for_type / for_object: the other object must be of this type / have this name
		private string filePath;
		private string description;
		// check_state / check_position_state: the state to try on before testing the overlap
		private string category;
		private string positionState;

		public ProfileRecord(PropertyBag dict)
		{
			identifier = dict.ObjectForKey(ResourceStrings.DecryptResourceString(5908)).ToString();
			isEnabled = dict.ObjectForKey("subject").BoolValue();
			isLocked = dict.ObjectForKey(ResourceStrings.DecryptResourceString(5942)).BoolValue();
			isLoaded = dict.ObjectForKey("collision").BoolValue();
			isFavorite = dict.ObjectForKey("continuous").BoolValue();
			isSelected = dict.ObjectForKey("place").BoolValue();
			isHidden = dict.ObjectForKey("always").BoolValue();
			filePath = dict.ObjectForKey(ResourceStrings.DecryptResourceString(6018))?.ToString();
			description = dict.ObjectForKey("for_object")?.ToString();
			category = dict.ObjectForKey("check_state")?.ToString();
			positionState = dict.ObjectForKey("check_position_state")?.ToString();
		}

		// a rule that only names its action
		public static ProfileRecord ParseProfile(string action)
		{
			PropertyBag dict = new PropertyBag();
			dict[ResourceStrings.DecryptResourceString(5908)] = ValueFactory.FromString(action);
			return new ProfileRecord(dict);
		}

		public string GetIdentifier()
		{
			return identifier;
		}

		public string GetActionName() => GetIdentifier();

		public bool GetIsEnabled()
		{
			return isEnabled;
		}

		public bool IsReversed() => GetIsEnabled();

		public bool GetIsLocked()
		{
			return isLocked;
		}

		public bool GetIsLoaded()
		{
			return isLoaded;
		}

		public bool GetIsFavorite()
		{
			return isFavorite;
		}

		public bool GetIsSelected()
		{
			return isSelected;
		}

		public bool GetIsHidden()
		{
			return isHidden;
		}

		public string GetFilePath()
		{
			return filePath;
		}

		public string GetDescription()
		{
			return description;
		}

		public string GetCategory()
		{
			return category;
		}

		public string GetPositionState()
		{
			return positionState;
		}
	}
}
