/// <summary>
/// Shared enums for sprite slots, modules, scenes and resource types.
/// </summary>
public enum ChangeSpriteType
{
	None = -1,
	cloth,
	pants,
	dress,
	shoes,
	headwear,
	earrings,
	necklace,
	hair,
	Color,
	Type,
	Words,
	Decorate,
	MainPart_Ballon,
	MainPart_Pillow,
	MainPart_Toy,
	Food_TableCloth,
	Food_Streamer,
	Food_Objects,
	UpStair_Flag,
	UpStair_Top,
	UpStair_Ballon,
}
public enum ModuleType
{
	kNone = -1,
	kMain = 0,
	kMakeUp,
	kDressUp,
	kPartyDecoration,
	kPillowDesign,
	kPillowFight,
	kSleep
}
public enum Scenes
{
	/// <summary>
	/// LoadingManager loads build index value plus one for each scene, so reordering these entries
	/// changes which scene loads.
	/// </summary>
	None = -1,
	Home,
	Story,
	Map,
	MakeUp,
	DressUp,
	ParyDecoration,
	PillowDesign,
	PillowFight,
	FacePaintFriends
}

public enum ResourceType
{
	kUIIcon = 1,
	kView, 
}
