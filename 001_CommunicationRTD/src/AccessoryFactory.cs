/*
 * Turns an accessory master record into the accessory object for its type. Create switches on
 * master.type, builds the matching AccessoryBase subclass, then calls that object's Init with the
 * same master. A null master, NONE or any type with no case yields null, which
 * AccessoryEquipment.Init keeps as an empty slot.
 */
using UnityEngine;

public static class AccessoryFactory
{
    public static AccessoryBase Create(MasterDataRTD.AccessoryMaster master)
    {
        // Checked first, so master.type is never read from a null record.
        if(master == null){ return null; }

        AccessoryBase res = null;
        AccessoryType type = (AccessoryType)master.type;
        switch(type){
        // NONE leaves res null, the same outcome as any unlisted type value.
        case AccessoryType.NONE:
			break;
		case AccessoryType.BASE_PARAM_FIXED:
			res = new AcceBaseParamFixed();
			break;
		case AccessoryType.BASE_PARAM_RATE:
			res = new AcceBaseParamRate();
			break;
		case AccessoryType.ELEMENT_DRAGON_ENHANCE:
			res = new AcceElementDragonEnhance();
			break;
		case AccessoryType.SUPER_ATTACK_GRADEUP:
			res = new AcceSuperAttackGradeUp();
			break;
		case AccessoryType.CUTIN_GRADEUP:
			res = new AcceCutInGradeUp();
			break;
		case AccessoryType.CHAIN_SUPPORT:
			// CHAIN_SUPPORT gets the plain base class; AccessoryEquipment.GetChainSupport reads
			// its num_01 directly from the master.
			res = new AccessoryBase();
			break;
		case AccessoryType.WEAKNESS_ATTACK:
			res = new AcceWeaknessAttack();
			break;
		case AccessoryType.ELEMENTAL_ATTACK:
			res = new AcceElementalAttack();
			break;
		case AccessoryType.SUPER_DEFENCE:
			res = new AcceSuperDefence();
			break;
		case AccessoryType.FIRST_ATTACK:
			res = new AcceFirstAttack();
			break;
            
        case AccessoryType.ATTACK_ENEMY_DELAY:
            res = new AcceAttackEnemyDelay();
            break;
        case AccessoryType.ATTACK_LIFE_RECOVER:
            res = new AcceAttackLifeRecover();
            break;
        case AccessoryType.ATTACK_POWER_RISE:
            res = new AcceAttackPowerRise();
            break;
		case AccessoryType.COUNTERRATE_ATTACKUP:
			res = new AcceCounterRateAttackUp ();
            break;
        case AccessoryType.ATTRIBUTE_CORRECTION_STARTUP:
            res = new AcceAttributeCorrectionsStartUp();
            break;
        case AccessoryType.TREASURE_SOUL:
            res = new AcceTreasureSoul();
            break;

        case AccessoryType.ATTACK_ENHANCE_STEPS:
            res = new AcceAttackEnhanceSteps();
            break;

        case AccessoryType.ATTACK_ENHANCE_KNOCKDOWN:
            res = new AcceAttackEnhanceKnockDown();
            break;
        case AccessoryType.MOB_KILLER:
            res = new AcceMobKiller();
            break;
        case AccessoryType.ELE_DRA_ENH_PARAM_FIXED:
            res = new AcceEleDraEnhParamFixed();
            break;
        case AccessoryType.CHAIN_SUPPORT_ELE_ENH_PARAM:
            res = new AcceChainSupportEleEnhParam();
            break;
        case AccessoryType.WEAKNESS_ATTACK_ELE_ENH_PARAM:
            res = new AcceWeaknessAttackEleEnhParam();
            break;
        case AccessoryType.COUNTERRATEUP_ELE_ENH_PARAM:
            res = new AcceCounterRateUpEleEnhParam();
            break;
        case AccessoryType.ATTRI_PANEL_GRADEUP_ENH_PARAM:
			res = new AcceAttriPanelGradeUpEnhParam();
            break;
        case AccessoryType.ELEMENTAL_ATTACK_ENH_PARAM:
            res = new AcceElementAttackEnhParam();
            break;
        case AccessoryType.SYNERGY_ENHANCE_ENH_PARAM:
            res = new AcceSynergyEnhanceEnhParam();
            break;
        case AccessoryType.ENHANCE_DOUBLING_ENH_PARAM:
            res = new AcceEnhanceDoublingEnhParam();
			break;
		case AccessoryType.CHASE_DAMAGE_UP:
			res = new AcceEnhanceChaseDamage();
			break;
		case AccessoryType.COUNTER_DAMAGE_UP:
			res = new AcceEnhanceCounterDamage();
			break;
		case AccessoryType.INITIAL_SOUL_GRADEUP:
			res = new AcceInitialSoulUpgrade();
			break;
        }

        // Init runs only on a created object, after the switch, so every returned accessory has
        // been initialised with the master it was built from.
        if(res != null){
            res.Init(master);
        }

        return res;
    }
};
