/*
 * Holds one sequence entity, set only by the constructor and read through Entity.
 */
using JALLATIX.CU.Entity.DTO;

namespace JALLATIX.CU.Common.ViewModel
{
    public class SequenceItemViewModel
    {
        public SequenceItemViewModel(SequenceEntity entity)
        {
            Entity = entity;
        }

        public SequenceEntity Entity { get; private set; }
    }
}
