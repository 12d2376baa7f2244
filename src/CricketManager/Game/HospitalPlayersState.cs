/*
 * Substate for the player picker; on push it reads the selected slot index and the healing type
 * from its first two arguments, which must be an int and an EHealingType.
 */
namespace CricketManager.Game
{
    public class HospitalPlayersState : CricketSubstate<HospitalPlayersBehaviour>
    {
        public int SelectedSlotIndex { get; private set; }
        public EHealingType HealingType { get; private set; }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            
            SelectedSlotIndex = (int) StateArguments[0];
            HealingType = (EHealingType)StateArguments[1];
        }

        public void ProcessBackClick()
        {
            SubSceneSwitcher.SwitchToScene($"{EStableScenes.HospitalSlots}");
        }
    }
}
