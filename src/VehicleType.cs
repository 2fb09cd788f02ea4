/// <summary>
/// Vehicle ids; the value is the vehicle index (carIdx). Store vehicles are spelled so that the
/// last segment of their product id parses to them.
/// </summary>
public enum VehicleType
{
	Motorcycle,
	ATV,
	MiniMX,
	Scooter,
	Superbike,
	TowTruck,
	MiniFJ,
	Worminator,
	ChampDragster,
	RockCreeper,
	DirtRacer,
	Locomotrux,
	MadBeast,
	RetroRally,
	Raptor,
	MotorOnAxle,
	Basilisk,
	MudBogger,
	SwampBuggy
}
