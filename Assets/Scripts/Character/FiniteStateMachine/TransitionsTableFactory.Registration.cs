// The part of the global TransitionsTableFactory that MasterSceneLifetimeScope registers (a singleton with a parameterless
// constructor). Its other parts build the character's transitions table: Build (Norlelio/Characters/Flow), the attack chain,
// hold, success and fail rules (Norlelio_Common), the crouch chain (Norlelio2D/LinqHelpers), the extra attacks
// (Scripts/Runtime/Character/Tables) and the cached table (LocomotionSystem); they come into the build with CharacterStateData.
// TransitionsTableFactory.cs beside this file is an older, non-partial design that stays out of the build.
public partial class TransitionsTableFactory
{
}
