/*
 * Holds one assessment record as a flat set of public auto-properties, with no methods,
 * constructor or validation. Callers fill it and read it directly. Nothing in the class ties one
 * property to another, so each value stays exactly as assigned. Most fields are strings, including
 * dates, scores, counts and vital signs. A few are int or Guid; these cannot be null and read as
 * zero or the default Guid when never set. Names carry a letter or letter-and-digit prefix that
 * groups them into sections, and most sections have a matching INCLUDE_PCSP and PCSP_REASON pair.
 */
using System;

namespace Garmelin.Models.Migration.Cim;

/// <summary>
/// Properties are declared in ordinal name order. That is why fields without a section prefix, such
/// as NEXT_REMINDER, PREVIOUS_REMINDER, RN_ASSESSMENT_GUID and SOCIAL_SECURITY_NUMBER, sit just
/// before the section whose letter they start with. With no constructor, a new instance has every
/// string null and every int zero, so code reading a freshly created object must handle null
/// strings.
/// </summary>
public class RnAssess 
{
    /// <summary>
    /// AGENT_CODE is an int, so an unset value and a stored zero look the same to any reader.
    /// </summary>
    public int AGENT_CODE { get; set; }

    /// <summary>
    /// ASSESSMENT_GUID is a string, while EPISODE_GUID and RN_ASSESSMENT_GUID are Guid. No parsing
    /// happens here, so any text is accepted, including empty or malformed values. Comparing it
    /// with a Guid property needs an explicit conversion.
    /// </summary>
    public string ASSESSMENT_GUID { get; set; }

    /// <summary>
    /// ASSESS_DATE, like INTAKE_DATE, is stored as text in whatever format was supplied. The class
    /// neither parses nor compares dates, so ordering or range checks must convert the string
    /// first.
    /// </summary>
    public string ASSESS_DATE { get; set; }

    public string A_AGENCY_FOLDER { get; set; }

    public string A_RIGHTS_EXPLAINED { get; set; }

    /// <summary>
    /// As a Guid value type this cannot be null, so a record without an episode still carries a
    /// default Guid rather than null.
    /// </summary>
    public Guid EPISODE_GUID { get; set; }

    public string F_HEARING { get; set; }

    public string F_HEARING_AID { get; set; }

    public string INTAKE_DATE { get; set; }

    public string I_COMMENTS { get; set; }

    public string I_DIS_HEART_CONG { get; set; }

    public string I_DIS_HEART_COPD { get; set; }

    public string I_DIS_HEART_CORON { get; set; }

    public string I_DIS_HEART_HYPERTEN { get; set; }

    public string I_DIS_HEART_PERIPHERAL { get; set; }

    public string I_DIS_MUSC_ARTH { get; set; }

    public string I_DIS_MUSC_HIP { get; set; }

    public string I_DIS_MUSC_OSTEO { get; set; }

    public string I_DIS_MUSC_OTHER { get; set; }

    public string I_DIS_NEURO_ALZHEI { get; set; }

    public string I_DIS_NEURO_CERE_PALSY { get; set; }

    public string I_DIS_NEURO_DEMENTIA { get; set; }

    public string I_DIS_NEURO_HEMI { get; set; }

    public string I_DIS_NEURO_MS { get; set; }

    public string I_DIS_NEURO_PARA { get; set; }

    public string I_DIS_NEURO_PARK { get; set; }

    public string I_DIS_NEURO_QUAD { get; set; }

    public string I_DIS_NEURO_SEIZURE { get; set; }

    public string I_DIS_NEURO_STROKE { get; set; }

    public string I_DIS_NEURO_TRANSIENT { get; set; }

    public string I_DIS_NEURO_TRAUMATIC { get; set; }

    public string I_DIS_OTHER_CANCER { get; set; }

    public string I_DIS_OTHER_DIABETES { get; set; }

    public string I_DIS_OTHER_RENAL { get; set; }

    public string I_DIS_PSY_ANXIETY { get; set; }

    public string I_DIS_PSY_BIPOLAR { get; set; }

    public string I_DIS_PSY_DEPRESS { get; set; }

    public string I_DIS_PSY_SCHIZO { get; set; }

    /// <summary>
    /// I_EMERG_ROOM_VISIT, I_INPATIENT_ACUTE_HOSP and I_TIME_SINCE_LAST_HOSP are strings, so any
    /// count or duration they hold arrives unparsed and must be converted before arithmetic.
    /// </summary>
    public string I_EMERG_ROOM_VISIT { get; set; }

    public string I_HOSPITAL_NAME { get; set; }

    /// <summary>
    /// I_INCLUDE_PCSP and I_PCSP_REASON form the pair that recurs in most sections. They are
    /// independent properties: a reason can be set without the include flag and vice versa, and
    /// nothing in this class links them.
    /// </summary>
    public string I_INCLUDE_PCSP { get; set; }

    public string I_INF_ANTI_RES { get; set; }

    public string I_INF_PNEU { get; set; }

    public string I_INF_URINARY { get; set; }

    public string I_INPATIENT_ACUTE_HOSP { get; set; }

    public string I_PCSP_REASON { get; set; }

    public string I_PHYSICIAN_VISIT { get; set; }

    public string I_TIME_SINCE_LAST_HOSP { get; set; }

    public string J1_ADD_INFO_PROV_TO_PERSON { get; set; }

    public string J1_ADD_PAIN_MGMT_OPTIONS_DISC { get; set; }

    public string J1_ALT_PAIN_MGMT_TECHNIQUES { get; set; }

    /// <summary>
    /// The five FLACC component scores are strings, while J1_FLACC_TOTAL_SCORE is an int, and
    /// nothing here sums the components. The total holds only what a caller assigns. To store their
    /// sum, a caller must parse the five strings and add them; for example "2", "1", "0", "1" and
    /// "2" give 6.
    /// </summary>
    public string J1_FLACC_ACTIVITY_SCORE { get; set; }

    public string J1_FLACC_CONSOLABILITY_SCORE { get; set; }

    public string J1_FLACC_CRY_SCORE { get; set; }

    public string J1_FLACC_FACE_SCORE { get; set; }

    public string J1_FLACC_LEGS_SCORE { get; set; }

    public int J1_FLACC_TOTAL_SCORE { get; set; }

    public string J1_INCLUDE_PCSP { get; set; }

    public string J1_LEAST_PAIN { get; set; }

    public string J1_NON_PRIMARY_PAIN_DESC { get; set; }

    public string J1_PAIN_MGMT_ASSISTANCE { get; set; }

    public string J1_PAIN_SCALE_COMMENT { get; set; }

    public string J1_PAIN_SCALE_TYPE { get; set; }

    public string J1_PAIN_SECTION_COMMENTS { get; set; }

    public string J1_PCSP_REASON { get; set; }

    public string J1_PERSON_SATISFACTION { get; set; }

    public string J1_PERSON_SATISFACTION_OTHER { get; set; }

    /// <summary>
    /// Each primary pain descriptor is an int rather than a string, so several can be non-zero at
    /// once and an unset one reads as 0. J1_PRIMARY_PAIN_OTHER has a free-text companion in
    /// J1_PRIMARY_PAIN_OTHER_DESC, which nothing here requires to be filled.
    /// </summary>
    public int J1_PRIMARY_PAIN_ACHING { get; set; }

    public int J1_PRIMARY_PAIN_BURNING { get; set; }

    public string J1_PRIMARY_PAIN_COMMENT { get; set; }

    public int J1_PRIMARY_PAIN_CRAMPING { get; set; }

    public int J1_PRIMARY_PAIN_CRUSHING { get; set; }

    public int J1_PRIMARY_PAIN_DULL { get; set; }

    public int J1_PRIMARY_PAIN_NAGGING { get; set; }

    public int J1_PRIMARY_PAIN_NUMBNESS { get; set; }

    public int J1_PRIMARY_PAIN_OTHER { get; set; }

    public string J1_PRIMARY_PAIN_OTHER_DESC { get; set; }

    public int J1_PRIMARY_PAIN_PINS_NEEDLES { get; set; }

    public int J1_PRIMARY_PAIN_SHARP { get; set; }

    public int J1_PRIMARY_PAIN_SHOOTING { get; set; }

    /// <summary>
    /// J1_PRIMARY_PAIN_SITE and J1_PRIMARY_PAIN_SITE_OTH_DESC are separate strings. No code derives
    /// one from the other or checks them against each other.
    /// </summary>
    public string J1_PRIMARY_PAIN_SITE { get; set; }

    public string J1_PRIMARY_PAIN_SITE_OTH_DESC { get; set; }

    public int J1_PRIMARY_PAIN_STABBING { get; set; }

    public int J1_PRIMARY_PAIN_TENDER { get; set; }

    public int J1_PRIMARY_PAIN_THROBBING { get; set; }

    public string J1_WORST_PAIN { get; set; }

    public string J_BALANCE_DIFFICULT_STANDING { get; set; }

    public string J_BALANCE_DIFFICULT_TURN { get; set; }

    public string J_BREAKTHROUGH_PAIN { get; set; }

    public string J_COMMENTS { get; set; }

    public string J_FALLS_FREQUENCY { get; set; }

    public string J_FATIGUE { get; set; }

    public string J_HEAL_STAT_IND_END_STA { get; set; }

    public string J_HEAL_STAT_IND_FLARE { get; set; }

    public string J_HEAL_STAT_IND_POOR_HEAL { get; set; }

    public string J_HEAL_STAT_IND_UNST_PATT { get; set; }

    public string J_INCLUDE_PCSP { get; set; }

    public string J_MALE_PREV_PROSTATE { get; set; }

    public string J_MALE_PREV_PSA { get; set; }

    public string J_MALE_PREV_TEST { get; set; }

    public string J_OTHER_STAT_IND_PHYS_REST { get; set; }

    public string J_OTHER_STAT_IND_POOR_HYG { get; set; }

    public string J_PAIN_CONSISTENCY { get; set; }

    public string J_PAIN_CONTROL { get; set; }

    public string J_PAIN_FREQ { get; set; }

    public string J_PAIN_INT { get; set; }

    public string J_PAIN_NOTES { get; set; }

    /// <summary>
    /// J_PAIN_SCALE and J1_PAIN_SCALE_TYPE live in different sections, and the class keeps both
    /// without reconciling them.
    /// </summary>
    public string J_PAIN_SCALE { get; set; }

    public string J_PCSP_REASON { get; set; }

    public string J_PREV_HEAL_BL_PRES { get; set; }

    public string J_PREV_HEAL_COLONOSCOPY { get; set; }

    public string J_PREV_HEAL_COVID_19_VAC { get; set; }

    public string J_PREV_HEAL_COVID_BOOSTER { get; set; }

    public string J_PREV_HEAL_DENTAL_EXAM { get; set; }

    public string J_PREV_HEAL_EYE_EXAM { get; set; }

    public string J_PREV_HEAL_FEM_EXAM { get; set; }

    public string J_PREV_HEAL_HEARING_EXAM { get; set; }

    public string J_PREV_HEAL_INF_VAC { get; set; }

    public string J_PREV_HEAL_PNEUMOVAX_VACCINE { get; set; }

    public string J_PROB_COND_APHASIA { get; set; }

    public string J_PROB_COND_DIARR { get; set; }

    public string J_PROB_COND_DIFF_URIN { get; set; }

    public string J_PROB_COND_FEVER { get; set; }

    public string J_PROB_COND_PHY_ABNORM_THOUGHT { get; set; }

    public string J_PROB_COND_PHY_ACID_REFLUX { get; set; }

    public string J_PROB_COND_PHY_ASPIRATION { get; set; }

    public string J_PROB_COND_PHY_CHEST_PAIN { get; set; }

    public string J_PROB_COND_PHY_CLEAR_AIRWAY { get; set; }

    public string J_PROB_COND_PHY_CONST { get; set; }

    public string J_PROB_COND_PHY_DIZZ { get; set; }

    public string J_PROB_COND_PHY_EDEMA { get; set; }

    public string J_PROB_COND_PHY_GI_GU_BLEED { get; set; }

    public string J_PROB_COND_PHY_SHORT_BREA { get; set; }

    public string J_PROB_COND_VOMIT { get; set; }

    /// <summary>
    /// J_RECENT_FALLS and J_FALLS_FREQUENCY are separate strings, so contradictory answers can
    /// coexist in one object.
    /// </summary>
    public string J_RECENT_FALLS { get; set; }

    public string J_SLEEP_PROB_ASLEEP_DIFFICULT { get; set; }

    public string J_SLEEP_PROB_TOO_MUCH_SLEEP { get; set; }

    public string J_UNSTEADY_GAIT { get; set; }

    public string K_BUY_FOOD { get; set; }

    public string K_COMMENTS { get; set; }

    public string K_DEHYDRATED { get; set; }

    public string K_DIET_COMMENTS { get; set; }

    public string K_EATS_ALONE { get; set; }

    public string K_EATS_FEW { get; set; }

    public string K_FLUID_INTAKE { get; set; }

    public string K_FOOD_DRINK_CHEW { get; set; }

    public string K_FOOD_DRINK_PUR { get; set; }

    public string K_ILLNESS_INTAKE { get; set; }

    public string K_INCLUDE_PCSP { get; set; }

    public string K_LESS_THAN_2MEALS { get; set; }

    public string K_MODE_NUTRITIONAL_INTAKE { get; set; }

    public string K_NUTR_APPRCH_DIET_SUPP { get; set; }

    public string K_ONE_OR_FEWER_MEAL { get; set; }

    public string K_PCSP_REASON { get; set; }

    /// <summary>
    /// The seven K_TYPE_OF_DIET properties are ints, one per diet type, so more than one can be
    /// non-zero in the same record. Nothing restricts them to a single choice or to particular
    /// values.
    /// </summary>
    public int K_TYPE_OF_DIET_BLAND { get; set; }

    public int K_TYPE_OF_DIET_CAL_REST { get; set; }

    public int K_TYPE_OF_DIET_DIAB { get; set; }

    public int K_TYPE_OF_DIET_FAT_CONT { get; set; }

    public int K_TYPE_OF_DIET_MECH_SOFT { get; set; }

    public int K_TYPE_OF_DIET_REG { get; set; }

    public int K_TYPE_OF_DIET_SOD_REST { get; set; }

    /// <summary>
    /// K_WEIGHT_GAIN_10, K_WEIGHT_LOSS and K_WEIGHT_LOSS_10 are separate strings, so conflicting
    /// answers can be stored together.
    /// </summary>
    public string K_WEIGHT_GAIN_10 { get; set; }

    public string K_WEIGHT_LOSS { get; set; }

    public string K_WEIGHT_LOSS_10 { get; set; }

    public string L_COMMENTS { get; set; }

    public string L_INCLUDE_PCSP { get; set; }

    public string L_NEEDS_DENTAL_CARE { get; set; }

    public string L_ORAL_STAT_BROKEN_TEETH { get; set; }

    public string L_ORAL_STAT_MOUTH_DRY { get; set; }

    public string L_ORAL_STAT_PROB_CHEW { get; set; }

    public string L_PCSP_REASON { get; set; }

    public string L_WEARS_DENTURE { get; set; }

    public string M_COMMENTS { get; set; }

    public string M_INCLUDE_PCSP { get; set; }

    public string M_PCSP_REASON { get; set; }

    public string M_VISION { get; set; }

    /// <summary>
    /// NEXT_REMINDER and PREVIOUS_REMINDER are plain strings with no link to each other or to the
    /// assessment dates.
    /// </summary>
    public string NEXT_REMINDER { get; set; }

    public string N_COMMENTS { get; set; }

    public string N_FOOT_CARE { get; set; }

    public string N_FOOT_PROBLEMS { get; set; }

    public string N_INCLUDE_PCSP { get; set; }

    public string N_OTHER_SKIN_CONDITIONS { get; set; }

    public string N_PCSP_REASON { get; set; }

    public string N_PRESENCE_ULCER_NOT_PRESSURE { get; set; }

    public string N_PRESS_ULCER { get; set; }

    public string N_PRIOR_PRESSURE_ULCERS { get; set; }

    public string N_SKIN_PROB { get; set; }

    public string N_SKIN_TEARS { get; set; }

    public string O_BLAD_CONT { get; set; }

    public string O_BLAD_DEVICES { get; set; }

    public string O_BOWEL_CONT { get; set; }

    public string O_COMMENTS { get; set; }

    public string O_INCLUDE_PCSP { get; set; }

    public string O_OSTOMY_CARE { get; set; }

    public string O_PADS_BRIEFS_WORN { get; set; }

    public string O_PCSP_REASON { get; set; }

    public string PREVIOUS_REMINDER { get; set; }

    public string P_ACTIVITY_LEVEL_DAYS_OUTSIDE { get; set; }

    public string P_ACTIVITY_LEVEL_HOURS { get; set; }

    /// <summary>
    /// The P_ADL and P_IADL properties are all strings. The IADL ones come in CAPACITY and PERF
    /// pairs, but the transportation pair is named P_IADL_TRANSPORTATION_CAPACITY and
    /// P_IADL_TRANS_PERF, so code that pairs them by name must handle that case separately.
    /// </summary>
    public string P_ADL_BATHING { get; set; }

    public string P_ADL_DRESS_LOWER_BODY { get; set; }

    public string P_ADL_DRESS_UPPER_BODY { get; set; }

    public string P_ADL_EAT_PERF { get; set; }

    public string P_ADL_LOCO_HOME_PERF { get; set; }

    public string P_ADL_MOB_BED_PERF { get; set; }

    public string P_ADL_PERS_HYG_PERF { get; set; }

    public string P_ADL_TOILET_PERF { get; set; }

    public string P_ADL_TRANSFER_TOILET { get; set; }

    public string P_ADL_TRANS_PERF { get; set; }

    public string P_ADL_WALKING { get; set; }

    public string P_CHANGE_ADL_STATUS { get; set; }

    public string P_COMMENTS { get; set; }

    public string P_DISTANCE_WALKED { get; set; }

    public string P_DISTANCE_WHEELED_SELF { get; set; }

    public string P_DRIVING_DROVE_CAR { get; set; }

    public string P_DRIVING_SUGGEST_LIMITS { get; set; }

    public string P_FUNC_POTENTIAL { get; set; }

    public string P_FUNC_POTENTIAL_CARE_PRO { get; set; }

    public string P_IADL_FINANCE_CAPACITY { get; set; }

    public string P_IADL_FINANCE_PERF { get; set; }

    public string P_IADL_HOUSEWORK_CAPACITY { get; set; }

    public string P_IADL_HOUSEWORK_PERF { get; set; }

    public string P_IADL_MEALS_CAPACITY { get; set; }

    public string P_IADL_MEALS_PERF { get; set; }

    public string P_IADL_MEDS_CAPACITY { get; set; }

    public string P_IADL_MEDS_PERF { get; set; }

    public string P_IADL_PHONE_CAPACITY { get; set; }

    public string P_IADL_PHONE_PERF { get; set; }

    public string P_IADL_SHOP_CAPACITY { get; set; }

    public string P_IADL_SHOP_PERF { get; set; }

    public string P_IADL_STAIRS_CAPACITY { get; set; }

    public string P_IADL_STAIRS_PERF { get; set; }

    public string P_IADL_TRANSPORTATION_CAPACITY { get; set; }

    public string P_IADL_TRANS_PERF { get; set; }

    public string P_INCLUDE_PCSP { get; set; }

    public string P_LOCOMOTION_PRIMARY_MODE { get; set; }

    public string P_OVERALL_SELF_SUFF_CHANGE { get; set; }

    public string P_PCSP_REASON { get; set; }

    /// <summary>
    /// P_TIMED_WALK_SECONDS is text, so a value such as "12.5" must be parsed before any comparison
    /// or arithmetic.
    /// </summary>
    public string P_TIMED_WALK { get; set; }

    public string P_TIMED_WALK_SECONDS { get; set; }

    public string Q_ALTERNATE_CAREGIVER { get; set; }

    public string Q_BACKUP_PLAN_COMMENTS { get; set; }

    public string Q_BACKUP_PLAN_REVIEWED { get; set; }

    public string Q_COMMENTS { get; set; }

    public string Q_COMMENTS_FORMAL { get; set; }

    /// <summary>
    /// Formal service entries come as DAYS and MINS string pairs per service, except
    /// Q_FORMAL_MEAL_DAYS, which has no minutes property. Any totals must be computed by the caller
    /// after parsing both strings.
    /// </summary>
    public string Q_FORMAL_DC_DAYS { get; set; }

    public string Q_FORMAL_DC_MINS { get; set; }

    public string Q_FORMAL_HM_DAYS { get; set; }

    public string Q_FORMAL_HM_MINS { get; set; }

    public string Q_FORMAL_HN_DAYS { get; set; }

    public string Q_FORMAL_HN_MINS { get; set; }

    public string Q_FORMAL_MEAL_DAYS { get; set; }

    public string Q_FORMAL_OT_DAYS { get; set; }

    public string Q_FORMAL_OT_MINS { get; set; }

    public string Q_FORMAL_PA_DAYS { get; set; }

    public string Q_FORMAL_PA_MINS { get; set; }

    public string Q_FORMAL_PSY_THER_DAYS { get; set; }

    public string Q_FORMAL_PSY_THER_MINS { get; set; }

    public string Q_FORMAL_PT_DAYS { get; set; }

    public string Q_FORMAL_PT_MINS { get; set; }

    public string Q_FORMAL_ST_DAYS { get; set; }

    public string Q_FORMAL_ST_MINS { get; set; }

    public string Q_FORMAL_SW_DAYS { get; set; }

    public string Q_FORMAL_SW_MINS { get; set; }

    public string Q_INCLUDE_PCSP { get; set; }

    public string Q_INCLUDE_PCSP_FORMAL { get; set; }

    /// <summary>
    /// The Q_MAN_EQUIP and Q_MED_EQUIP properties are separate strings. The backup type, oxygen and
    /// time entries keep their values whatever Q_MED_EQUIP_BACKUP holds, since no property clears
    /// or depends on another.
    /// </summary>
    public string Q_MAN_EQUIP_CATH { get; set; }

    public string Q_MAN_EQUIP_IV { get; set; }

    public string Q_MAN_EQUIP_OTHER { get; set; }

    public string Q_MAN_EQUIP_OXY { get; set; }

    public string Q_MED_EQUIP_BACKUP { get; set; }

    public string Q_MED_EQUIP_BACKUP_OXYGEN { get; set; }

    public string Q_MED_EQUIP_BACKUP_TYPE { get; set; }

    public string Q_MED_EQUIP_POWER { get; set; }

    public string Q_MED_EQUP_BACKUP_TIME { get; set; }

    public string Q_PCSP_REASON { get; set; }

    public string Q_PCSP_REASON_FORMAL { get; set; }

    /// <summary>
    /// Each Q_TREAT property is a standalone string. This sub-group has its own
    /// Q_TREAT_INCLUDE_PCSP and Q_TREAT_PCSP_REASON pair, apart from Q_INCLUDE_PCSP and
    /// Q_INCLUDE_PCSP_FORMAL.
    /// </summary>
    public string Q_TREAT_CHEMO { get; set; }

    public string Q_TREAT_COMMENTS { get; set; }

    public string Q_TREAT_DIALYSIS { get; set; }

    public string Q_TREAT_INCLUDE_PCSP { get; set; }

    public string Q_TREAT_INFECTION_CONTROL { get; set; }

    public string Q_TREAT_IV_MEDICATION { get; set; }

    public string Q_TREAT_MED_ALERT { get; set; }

    public string Q_TREAT_OXYGEN_THERAPY { get; set; }

    public string Q_TREAT_PCSP_REASON { get; set; }

    public string Q_TREAT_PROG_PALL_CARE { get; set; }

    public string Q_TREAT_PROG_SCH_TOILET { get; set; }

    public string Q_TREAT_PROG_TURN_REPOSITION { get; set; }

    public string Q_TREAT_RADIATION { get; set; }

    public string Q_TREAT_SUCTIONING { get; set; }

    public string Q_TREAT_TRACH { get; set; }

    public string Q_TREAT_TRANSFUSION { get; set; }

    public string Q_TREAT_VENT { get; set; }

    public string Q_TREAT_WOUND_CARE { get; set; }

    /// <summary>
    /// RN_ASSESSMENT_GUID is a Guid while ASSESSMENT_GUID is a string, and this class does not keep
    /// the two in step.
    /// </summary>
    public Guid RN_ASSESSMENT_GUID { get; set; }

    public string R_ADHERENT { get; set; }

    public string R_ALLERGIES_ENVIRON { get; set; }

    public string R_ALLERGIES_FOOD { get; set; }

    public string R_ALLERGIES_PHARM { get; set; }

    public string R_COMMENTS { get; set; }

    public string R_DRUG_ALLERGY { get; set; }

    public string R_INCLUDE_PCSP { get; set; }

    public string R_MED_ADMIN { get; set; }

    public string R_MED_LIST_LOCATION { get; set; }

    public string R_PCSP_REASON { get; set; }

    public string R_PREP_MEDS_NEED { get; set; }

    public string R_REMIND { get; set; }

    /// <summary>
    /// SOCIAL_SECURITY_NUMBER is a plain string with no formatting or masking applied here, so it
    /// is returned exactly as assigned to any code that reads the object.
    /// </summary>
    public string SOCIAL_SECURITY_NUMBER { get; set; }

    public string S_COMMENTS { get; set; }

    /// <summary>
    /// Height is held three ways: S_HEIGHT_FEET_PART and S_HEIGHT_INCHES_PART as strings, and
    /// S_HEIGHT_INCHES as an int. Nothing here converts between them. A caller wanting a single
    /// inch figure from parts "5" and "6" must compute 5 × 12 + 6 = 66 and set it.
    /// </summary>
    public string S_HEIGHT_FEET_PART { get; set; }

    public int S_HEIGHT_INCHES { get; set; }

    public string S_HEIGHT_INCHES_PART { get; set; }

    public string S_INCLUDE_PCSP { get; set; }

    public string S_PCSP_REASON { get; set; }

    /// <summary>
    /// Blood pressure is split into systolic and diastolic strings per arm. Pulse, respiration,
    /// temperature, weight and lung entries are text too, so numeric checks or trends require
    /// parsing each value.
    /// </summary>
    public string S_VITAL_BP_SIT_LEFT_DIA { get; set; }

    public string S_VITAL_BP_SIT_LEFT_SYS { get; set; }

    public string S_VITAL_BP_SIT_RIGHT_DIA { get; set; }

    public string S_VITAL_BP_SIT_RIGHT_SYS { get; set; }

    public string S_VITAL_LUNG_L { get; set; }

    public string S_VITAL_LUNG_R { get; set; }

    public string S_VITAL_PULSE_API { get; set; }

    public string S_VITAL_PULSE_RAD { get; set; }

    public string S_VITAL_RESP { get; set; }

    public string S_VITAL_TEMP { get; set; }

    public string S_WEIGHT { get; set; }

    /// <summary>
    /// S_WEIGHT_UNABLETOWEIGH is an int beside the string S_WEIGHT. The class does not clear the
    /// weight when this is non-zero, so both can hold values together.
    /// </summary>
    public int S_WEIGHT_UNABLETOWEIGH { get; set; }

    public string T_DOOR { get; set; }

    public string T_EMERGENCY_RATING { get; set; }

    public string T_GRIEVANCE_APPEALS_PROCESS { get; set; }

    public string T_HIGH_INTENSITY { get; set; }

    public string T_INCLUDE_PCSP { get; set; }

    public string T_PCSP_REASON { get; set; }

    public string T_RN_ASSESSOR_NAME { get; set; }

    public string T_RN_COMMENTS { get; set; }

    public string T_SERVICE_NEED_LEVEL { get; set; }

    /// <summary>
    /// T_SIGNATURE_RN is an int while T_RN_ASSESSOR_NAME is a string, and the class does not relate
    /// them.
    /// </summary>
    public int T_SIGNATURE_RN { get; set; }

    public string U_COMMENTS { get; set; }

    /// <summary>
    /// U_LOC_CHOICE, U_LOC_RECOMMENDS and U_MEDICALLY_ELIGIBLE are independent strings. As with
    /// every property here, assigning one has no effect on any other.
    /// </summary>
    public string U_LOC_CHOICE { get; set; }

    public string U_LOC_RECOMMENDS { get; set; }

    public string U_MEDICALLY_ELIGIBLE { get; set; }
}
