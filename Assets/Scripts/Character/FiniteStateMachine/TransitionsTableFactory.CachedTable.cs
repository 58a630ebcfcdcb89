    public partial class TransitionsTableFactory
    {
        /// <summary>
        /// Transitions table over character states, events and state data, visible to every part of
        /// this partial class.
        /// </summary>
        private TransitionsTable<CharacterState, CharacterEvent, CharacterStateData> transitionsTable;
    }
