/*
 * Sets how scavengers value flashbangs, using the abstract entry to look up the realized object
 * when the score is asked for.
 */
using DevInterface;
using Fisobs.Core;
using Fisobs.Properties;

namespace HandGrenade
{
    sealed class FlashbangProperties : ItemProperties
    {
        AbstractFlashbang abstr;
        public FlashbangProperties(AbstractFlashbang abstr)
        {
            this.abstr = abstr;
        }
        public override void ScavWeaponPickupScore(Scavenger scav, ref int score)
        {
            // Flashbang derives from HandGrenade, so a lit flashbang scores 0 and any other 2.
            if (this.abstr.realizedObject is HandGrenade grenade && grenade.ignited)
            {
                score = 0;
            }
            else
            {
                score = 2;
            }
            
        }

        public override void ScavWeaponUseScore(Scavenger scav, ref int score)
        {
            // The use score is a flat 2, with no dependence on the scavenger's violence type.
            score = 2;
        }
    }
}
