using LocomotionSystem.Tools.General;

namespace LocomotionSystem
{
    public partial class TransitionsTableFactory
    {
        private TransitionsTable<CharacterState, CharacterEvent, CharacterStateData> transitionsTable;
    }
}
