/*
 * Builds localized country names: GetCountryList pairs each translated name with its two-letter
 * code and returns the pairs sorted by name, while Translate(textItemId) resolves one name by its
 * resource key. Both create a throwaway CountryTranslate and pass it to the two-argument Translate
 * inherited from AppTranslationBase, so every lookup goes through the base class. The base class
 * gets the resource location from the two overrides at the bottom: ResourceId names the embedded
 * country resource set and Assembly names the assembly holding it. No field keeps state, so calls
 * may come in any order. IMarkupExtension, from Xamarin.Forms.Xaml, lets the type serve XAML
 * through members inherited from the base type.
 */
#region Using Derectives

using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms.Xaml;

#endregion

namespace MELTAZA.LANLEBEX.Cockpit.Localization
{
    /// <summary>
    /// 国名を多言語にする
    /// </summary>
    public class CountryTranslate : AppTranslationBase, IMarkupExtension
    {
        #region -------- public method ----------

        /// <summary>
        ///     「CountryTranslate」が正規国名のリストを作る
        /// </summary>
        public static List<KeyValuePair<string, string>> GetCountryList()
        {
            // The list is created fresh on each call and nothing caches it, so the 240 lookups
            // below run again every time. A result a caller keeps reflects the culture in effect
            // when it was built, not any culture set later.
            List<KeyValuePair<string, string>> countryPairs = new List<KeyValuePair<string, string>>();
            // One instance serves every lookup in this method. It has no fields of its own, so
            // sharing it across all 240 calls gives the same results as creating one per call,
            // which is what the single-key Translate does.
            CountryTranslate countryTranslate = new CountryTranslate();
            // Every entry follows one pattern: the resource key is "country_" plus the code, the
            // pair's Key is the translated text and its Value is the bare code. For example, the
            // JP line looks up "country_JP" and stores (name for the current culture, "JP").
            // Because the display name is the Key, code that needs an entry by its code must
            // search Value, not Key, and the Key of the same country differs between cultures.
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AF", countryTranslate), "AF"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AL", countryTranslate), "AL"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_DZ", countryTranslate), "DZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AS", countryTranslate), "AS"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AD", countryTranslate), "AD"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AO", countryTranslate), "AO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AI", countryTranslate), "AI"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AQ", countryTranslate), "AQ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AG", countryTranslate), "AG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AR", countryTranslate), "AR"));            
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AM", countryTranslate), "AM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AW", countryTranslate), "AW"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AU", countryTranslate), "AU"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AT", countryTranslate), "AT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AZ", countryTranslate), "AZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BS", countryTranslate), "BS"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BH", countryTranslate), "BH"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BD", countryTranslate), "BD"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BB", countryTranslate), "BB"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BY", countryTranslate), "BY"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BE", countryTranslate), "BE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BZ", countryTranslate), "BZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BJ", countryTranslate), "BJ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BM", countryTranslate), "BM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BT", countryTranslate), "BT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BO", countryTranslate), "BO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BA", countryTranslate), "BA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BW", countryTranslate), "BW"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BR", countryTranslate), "BR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_IO", countryTranslate), "IO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_VG", countryTranslate), "VG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BN", countryTranslate), "BN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BG", countryTranslate), "BG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BF", countryTranslate), "BF"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BI", countryTranslate), "BI"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KH", countryTranslate), "KH"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CM", countryTranslate), "CM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CA", countryTranslate), "CA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CV", countryTranslate), "CV"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KY", countryTranslate), "KY"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CF", countryTranslate), "CF"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TD", countryTranslate), "TD"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CL", countryTranslate), "CL"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CN", countryTranslate), "CN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CX", countryTranslate), "CX"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CC", countryTranslate), "CC"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CO", countryTranslate), "CO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KM", countryTranslate), "KM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CK", countryTranslate), "CK"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CR", countryTranslate), "CR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_HR", countryTranslate), "HR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CU", countryTranslate), "CU"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CW", countryTranslate), "CW"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CY", countryTranslate), "CY"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CZ", countryTranslate), "CZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CD", countryTranslate), "CD"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_DK", countryTranslate), "DK"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_DJ", countryTranslate), "DJ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_DM", countryTranslate), "DM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_DO", countryTranslate), "DO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TL", countryTranslate), "TL"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_EC", countryTranslate), "EC"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_EG", countryTranslate), "EG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SV", countryTranslate), "SV"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GQ", countryTranslate), "GQ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ER", countryTranslate), "ER"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_EE", countryTranslate), "EE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ET", countryTranslate), "ET"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_FK", countryTranslate), "FK"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_FO", countryTranslate), "FO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_FJ", countryTranslate), "FJ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_FI", countryTranslate), "FI"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_FR", countryTranslate), "FR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PF", countryTranslate), "PF"));            
            // The position of a line in this block has no effect on the returned order, because
            // the sort below reorders everything by translated name. A new country can go anywhere
            // here, provided its key suffix and its Value use the same code and the country
            // resource set gains the matching "country_" key.
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GA", countryTranslate), "GA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GM", countryTranslate), "GM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GE", countryTranslate), "GE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_DE", countryTranslate), "DE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GH", countryTranslate), "GH"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GI", countryTranslate), "GI"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GR", countryTranslate), "GR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GL", countryTranslate), "GL"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GD", countryTranslate), "GD"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GU", countryTranslate), "GU"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GT", countryTranslate), "GT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GG", countryTranslate), "GG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GN", countryTranslate), "GN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GW", countryTranslate), "GW"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GY", countryTranslate), "GY"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_HT", countryTranslate), "HT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_HN", countryTranslate), "HN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_HK", countryTranslate), "HK"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_HU", countryTranslate), "HU"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_IS", countryTranslate), "IS"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_IN", countryTranslate), "IN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ID", countryTranslate), "ID"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_IR", countryTranslate), "IR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_IQ", countryTranslate), "IQ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_IE", countryTranslate), "IE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_IM", countryTranslate), "IM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_IL", countryTranslate), "IL"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_IT", countryTranslate), "IT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CI", countryTranslate), "CI"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_JM", countryTranslate), "JM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_JP", countryTranslate), "JP"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_JE", countryTranslate), "JE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_JO", countryTranslate), "JO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KZ", countryTranslate), "KZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KE", countryTranslate), "KE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KI", countryTranslate), "KI"));
            // XK falls in the range that ISO 3166-1 leaves to user assignment. Consumers that
            // check codes against the officially assigned list treat it differently from the other
            // Values here.
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_XK", countryTranslate), "XK"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KW", countryTranslate), "KW"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KG", countryTranslate), "KG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LA", countryTranslate), "LA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LV", countryTranslate), "LV"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LB", countryTranslate), "LB"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LS", countryTranslate), "LS"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LR", countryTranslate), "LR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LY", countryTranslate), "LY"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LI", countryTranslate), "LI"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LT", countryTranslate), "LT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LU", countryTranslate), "LU"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MO", countryTranslate), "MO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MK", countryTranslate), "MK"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MG", countryTranslate), "MG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MW", countryTranslate), "MW"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MY", countryTranslate), "MY"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MV", countryTranslate), "MV"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ML", countryTranslate), "ML"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MT", countryTranslate), "MT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MH", countryTranslate), "MH"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MR", countryTranslate), "MR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MU", countryTranslate), "MU"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_YT", countryTranslate), "YT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MX", countryTranslate), "MX"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_FM", countryTranslate), "FM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MD", countryTranslate), "MD"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MC", countryTranslate), "MC"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MN", countryTranslate), "MN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ME", countryTranslate), "ME"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MS", countryTranslate), "MS"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MA", countryTranslate), "MA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MZ", countryTranslate), "MZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MM", countryTranslate), "MM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NA", countryTranslate), "NA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NR", countryTranslate), "NR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NP", countryTranslate), "NP"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NL", countryTranslate), "NL"));
            // Codes are stored exactly as written; nothing here checks them against any list, so
            // each code in this block is returned as given.
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AN", countryTranslate), "AN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NC", countryTranslate), "NC"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NZ", countryTranslate), "NZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NI", countryTranslate), "NI"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NE", countryTranslate), "NE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NG", countryTranslate), "NG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NU", countryTranslate), "NU"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KP", countryTranslate), "KP"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MP", countryTranslate), "MP"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_NO", countryTranslate), "NO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_OM", countryTranslate), "OM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PK", countryTranslate), "PK"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PW", countryTranslate), "PW"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PS", countryTranslate), "PS"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PA", countryTranslate), "PA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PG", countryTranslate), "PG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PY", countryTranslate), "PY"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PE", countryTranslate), "PE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PH", countryTranslate), "PH"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PN", countryTranslate), "PN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PL", countryTranslate), "PL"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PT", countryTranslate), "PT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PR", countryTranslate), "PR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_QA", countryTranslate), "QA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CG", countryTranslate), "CG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_RE", countryTranslate), "RE"));
            // Each Translate call is independent. What an entry holds when its key is absent
            // depends on the inherited Translate. If that call throws, the exception leaves this
            // method and no partial list is returned.
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_RO", countryTranslate), "RO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_RU", countryTranslate), "RU"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_RW", countryTranslate), "RW"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_BL", countryTranslate), "BL"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SH", countryTranslate), "SH"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KN", countryTranslate), "KN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LC", countryTranslate), "LC"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_MF", countryTranslate), "MF"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_PM", countryTranslate), "PM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_VC", countryTranslate), "VC"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_WS", countryTranslate), "WS"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SM", countryTranslate), "SM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ST", countryTranslate), "ST"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SA", countryTranslate), "SA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SN", countryTranslate), "SN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_RS", countryTranslate), "RS"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SC", countryTranslate), "SC"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SL", countryTranslate), "SL"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SG", countryTranslate), "SG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SX", countryTranslate), "SX"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SK", countryTranslate), "SK"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SI", countryTranslate), "SI"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SB", countryTranslate), "SB"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SO", countryTranslate), "SO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ZA", countryTranslate), "ZA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_KR", countryTranslate), "KR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SS", countryTranslate), "SS"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ES", countryTranslate), "ES"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_LK", countryTranslate), "LK"));            
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SD", countryTranslate), "SD"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SR", countryTranslate), "SR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SJ", countryTranslate), "SJ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SZ", countryTranslate), "SZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SE", countryTranslate), "SE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_CH", countryTranslate), "CH"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_SY", countryTranslate), "SY"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TW", countryTranslate), "TW"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TJ", countryTranslate), "TJ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TZ", countryTranslate), "TZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TH", countryTranslate), "TH"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TG", countryTranslate), "TG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TK", countryTranslate), "TK"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TO", countryTranslate), "TO"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TT", countryTranslate), "TT"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TN", countryTranslate), "TN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TR", countryTranslate), "TR"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TM", countryTranslate), "TM"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TC", countryTranslate), "TC"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_TV", countryTranslate), "TV"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_VI", countryTranslate), "VI"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_UG", countryTranslate), "UG"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_UA", countryTranslate), "UA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_AE", countryTranslate), "AE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_GB", countryTranslate), "GB"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_US", countryTranslate), "US"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_UY", countryTranslate), "UY"));            
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_UZ", countryTranslate), "UZ"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_VU", countryTranslate), "VU"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_VA", countryTranslate), "VA"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_VE", countryTranslate), "VE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_VN", countryTranslate), "VN"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_WF", countryTranslate), "WF"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_EH", countryTranslate), "EH"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_YE", countryTranslate), "YE"));
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ZM", countryTranslate), "ZM"));
            // This is the last of 240 Add calls, counted from the AF line down to this one.
            // Nothing is filtered or merged, so the returned list has exactly one entry per line
            // in this block, and a code written twice would appear twice.
            countryPairs.Add(new KeyValuePair<string, string>(Translate("country_ZW", countryTranslate), "ZW"));

            // Sorting by Key orders the list by translated names, so the sequence changes with the
            // culture even though the codes stay fixed. A country whose name begins differently in
            // another language moves to another place. List.Sort is not stable, so two entries
            // whose names translate to identical text may come back in either order.
            countryPairs.Sort((left, right) =>
            {
                // With two arguments, string.Compare uses the current culture's comparison rules,
                // not raw character codes, so names in a non-Latin script are ordered by that
                // culture's own collation. A null Key compares as less than any string, so an
                // entry whose lookup returned null would sort to the front.
                return string.Compare(left.Key, right.Key);
            });

            // The caller holds the only reference to this list, so adding, removing or reordering
            // entries in it affects no later call.
            return countryPairs;
        }

        /// <summary>
        /// 国名を翻訳
        /// </summary>
        /// <param name="textItemId">国名キー</param>
        /// <returns>国名</returns>
        public static string Translate(string textItemId)
        {
            // A new CountryTranslate is created on every call. It only carries the resource location,
            // so no state is kept between calls.
            CountryTranslate countryTranslate = new CountryTranslate();
            // The key is passed through unchanged, so it must already carry the prefix
            // GetCountryList uses. Translate("country_FR") reads the same entry as the list's "FR"
            // pair, while Translate("FR") asks for a resource key named just "FR". The work is
            // done by the inherited two-argument Translate, and this instance's overrides below
            // supply where the resources are found.
            return Translate(textItemId, countryTranslate);
        }

        #endregion

        #region -------- override modifier ----------

        /// <summary>
        /// This is the base name of the embedded country resources, in the dotted form embedded
        /// resource names take, beginning with the same prefix as this class's namespace. If the
        /// resource file is moved or renamed, its embedded name changes and this string has to
        /// change with it, or the inherited lookups will not find the country texts.
        /// </summary>
        public override string ResourceId
        {
            // The getter returns a constant, so every instance reports the same location. That is
            // why the short-lived instances created in both public methods are enough for lookups.
            get
            {
                return "MELTAZA.LANLEBEX.Cockpit.Localization.Resx.Countries.Country";
            }
        }

        /// <summary>
        ///     コンテキネーションのAssembly項目
        /// </summary>
        public override Assembly Assembly
        {
            // The assembly that defines AppTranslate, not this class, is the one searched for the
            // resource named in ResourceId. The country resources must therefore be embedded in
            // that assembly, and moving AppTranslate or the resources to another assembly would
            // send lookups to the wrong place.
            get
            {
                // GetTypeInfo is the System.Reflection extension that turns a Type into a
                // TypeInfo, which is why that namespace is imported. Its Assembly property yields
                // the assembly defining the type, and the value is computed again on every get.
                return typeof(AppTranslate).GetTypeInfo().Assembly;
            }
        }

        #endregion

    }
}
