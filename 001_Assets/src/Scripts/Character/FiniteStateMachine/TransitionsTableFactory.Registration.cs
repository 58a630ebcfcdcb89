// The part of the global TransitionsTableFactory that MasterSceneLifetimeScope registers (a singleton with a parameterless
// constructor). Its other parts (TransitionsTableFactory.cs here, Norlelio_Common, LinqHelpers) build the character's
// transitions table and come into the build with the character state machine they need.
public partial class TransitionsTableFactory
{
}
