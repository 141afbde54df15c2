/*
 * Sets how scavengers value smoke grenades, checking the realized object through its abstract
 * entry.
 */
using DevInterface;
using Fisobs.Core;
using Fisobs.Properties;

namespace HandGrenade
{
    sealed class SmokeGrenadeProperties : ItemProperties
    {
        AbstractSmokeGrenade abstr;
        public SmokeGrenadeProperties(AbstractSmokeGrenade abstr)
        {
            this.abstr = abstr;
        }
        public override void ScavWeaponPickupScore(Scavenger scav, ref int score)
        {
            // SmokeGrenade derives from HandGrenade, so a lit smoke grenade scores 0 and any other 2.
            if (this.abstr.realizedObject is HandGrenade grenade && grenade.ignited) { 
                score = 0; 
                return;
            }
            score = 2; 
        }

        public override void ScavWeaponUseScore(Scavenger scav, ref int score)
        {
            // This reverses the frag grenade's scoring: lethal intent gives 2 and any other
            // violence type gives 3, so a scavenger rates smoke higher when it does not mean to
            // kill.
            if (scav.AI.currentViolenceType == ScavengerAI.ViolenceType.Lethal) {  score = 2; }
            else { score = 3; }
        }
    }
}
