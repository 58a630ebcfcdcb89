// The part of the global TransitionsTableFactory that MasterSceneLifetimeScope registers (a singleton with a parameterless
// constructor). Its other parts, beside this file as TransitionsTableFactory.<part>.cs, build the character's transitions table:
// Build, the attack chain with its hold, success and fail rules (AttackChain), the crouch chain (AttacksCrouch), the extra
// attacks (AttackExtra) and the cached table (CachedTable); they come into the build with CharacterStateData.
// TransitionsTableFactory.cs beside this file is an older, non-partial design that stays out of the build.
public partial class TransitionsTableFactory
{
}
