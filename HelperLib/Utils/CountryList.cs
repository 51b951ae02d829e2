/*
 * Builds two position-indexed string arrays, a country list and a nationality list, by assigning
 * resource properties one index at a time, with no loop, lookup or validation. Each Get method
 * touches only its own field, so the two may be called in any order and any number of times, and
 * neither depends on the other having run. Many assignments in the two methods name the same
 * property, but each list also uses properties the other lacks, so positions drift apart and
 * realign several times along the way. Whatever a property returns, null included, is stored in
 * its slot as is.
 */
namespace HelperLib.Utils
{
    /// <summary>
    /// Supplies fixed, ordered lists of country and nationality display strings read from
    /// Resources.Common.Constants. Each instance owns one array per list and refills it on every
    /// call instead of building the list once. The arrays are never shared between instances, so
    /// one instance never sees changes made through another.
    /// </summary>
    public class CountryList
    {
        /// <summary>
        /// Holds exactly 244 slots, indices 0 to 243, and GetCountryList writes every one of them.
        /// Adding a country means raising this size as well. If an assignment to index 244 is added
        /// while the size stays at 244, every call throws IndexOutOfRangeException, not just
        /// lookups of the new entry. Lowering the size without removing the last assignments fails
        /// the same way.
        /// </summary>
        private string[] retCountryArr = new string[244];
        /// <summary>
        /// Holds exactly 201 slots, indices 0 to 200, all written by GetNationality. The size and
        /// the highest index assigned there must move together: 201 slots means the last assignment
        /// is to index 200. This array is separate from the country array, so filling one never
        /// touches the other.
        /// </summary>
        private string[] retNationArr = new string[201];
        
        /// <summary>
        /// Does no work. Both arrays are allocated by their field initializers for each new
        /// instance, and every slot stays null until the matching Get method runs.
        /// </summary>
        public CountryList()
        { 
        
        }

        /// <summary>
        /// Fills the instance's own array on each call and returns that same array object, not a
        /// copy. Two calls on one instance give back one reference, and the second call overwrites
        /// whatever a caller changed in it. A caller that needs to edit or sort the list should
        /// copy it first. The resource properties are read here at call time, not when the object
        /// is built.
        /// </summary>
        public string[] GetCountryList()
        {
            // Slot order comes from the literal indices, not from the order of the statements, and
            // it is the order callers receive. The entries are only partly alphabetical:
            // countryArabEmirates sits at 0, ahead of the other A names. Inserting an entry in the
            // middle means renumbering every later index by hand and growing the array by one.
            // Anything that stores a position instead of the text would then point at a different
            // entry.
            retCountryArr[0] = Resources.Common.Constants.countryArabEmirates;
            retCountryArr[1] = Resources.Common.Constants.countryAlland;
            retCountryArr[2] = Resources.Common.Constants.countryAfghanistan;
            retCountryArr[3] = Resources.Common.Constants.countryAlbania;
            retCountryArr[4] = Resources.Common.Constants.countryAlgeria;
            retCountryArr[5] = Resources.Common.Constants.countryAmericanSamoa;
            retCountryArr[6] = Resources.Common.Constants.countryAndorra;
            retCountryArr[7] = Resources.Common.Constants.countryAngola;
            retCountryArr[8] = Resources.Common.Constants.countryAnguilla;
            retCountryArr[9] = Resources.Common.Constants.countryAntarctica;
            retCountryArr[10] = Resources.Common.Constants.countryAntiguaandBarbuda;
            retCountryArr[11] = Resources.Common.Constants.countryArgentina;
            retCountryArr[12] = Resources.Common.Constants.countryArmenia;
            retCountryArr[13] = Resources.Common.Constants.countryAruba;
            retCountryArr[14] = Resources.Common.Constants.countryAustralia;
            retCountryArr[15] = Resources.Common.Constants.countryAustria;
            // Display order follows these indices, so a list bound to this array shows
            // countryBahamas at 16 before countryAzerbaijan at 17, the reverse of their letter
            // order. Swapping the two indices would change what any stored position refers to.
            retCountryArr[16] = Resources.Common.Constants.countryBahamas;
            retCountryArr[17] = Resources.Common.Constants.countryAzerbaijan;
            // The nationality list fills its index 18 from countryBahrein, a different property
            // from this one. The two are independent, so a change to one resource does not reach
            // the other, and text matching between the lists at this entry holds only if both
            // return the same string. Indices 19 to 26, countryBangladesh to countryBhutan, use
            // the same keys in both lists.
            retCountryArr[18] = Resources.Common.Constants.countryBahrain;
            retCountryArr[19] = Resources.Common.Constants.countryBangladesh;
            retCountryArr[20] = Resources.Common.Constants.countryBarbados;
            retCountryArr[21] = Resources.Common.Constants.countryBelarus;
            retCountryArr[22] = Resources.Common.Constants.countryBelgium;
            retCountryArr[23] = Resources.Common.Constants.countryBelize;
            retCountryArr[24] = Resources.Common.Constants.countryBenin;
            retCountryArr[25] = Resources.Common.Constants.countryBermuda;
            retCountryArr[26] = Resources.Common.Constants.countryBhutan;
            // countryBosniaandHerzegovina sits at 27, ahead of countryBolivia at 28. The
            // nationality list stores these two the other way round, and then both lists agree
            // again on countryBotswana at 29 and countryBouvetIsland at 30.
            retCountryArr[27] = Resources.Common.Constants.countryBosniaandHerzegovina;
            retCountryArr[28] = Resources.Common.Constants.countryBolivia;
            retCountryArr[29] = Resources.Common.Constants.countryBotswana;
            retCountryArr[30] = Resources.Common.Constants.countryBouvetIsland;
            // countryBritishVirginIslands at 31 precedes countryBrazil at 32, and the nationality
            // list again reverses the pair. From countryBruneiDarussalam at 33 through
            // countryComoros at 49, both lists use the same key at the same index.
            retCountryArr[31] = Resources.Common.Constants.countryBritishVirginIslands;
            retCountryArr[32] = Resources.Common.Constants.countryBrazil;
            retCountryArr[33] = Resources.Common.Constants.countryBruneiDarussalam;
            retCountryArr[34] = Resources.Common.Constants.countryBulgaria;
            retCountryArr[35] = Resources.Common.Constants.countryBurkinaFaso;
            retCountryArr[36] = Resources.Common.Constants.countryBurundi;
            retCountryArr[37] = Resources.Common.Constants.countryCambodia;
            retCountryArr[38] = Resources.Common.Constants.countryCameroon;
            retCountryArr[39] = Resources.Common.Constants.countryCanada;
            retCountryArr[40] = Resources.Common.Constants.countryCapeVerde;
            retCountryArr[41] = Resources.Common.Constants.countryCayman;
            retCountryArr[42] = Resources.Common.Constants.countryCentralAfricanRepublic;
            retCountryArr[43] = Resources.Common.Constants.countryChad;
            retCountryArr[44] = Resources.Common.Constants.countryChile;
            retCountryArr[45] = Resources.Common.Constants.countryChina;
            retCountryArr[46] = Resources.Common.Constants.countryChristmasIsland;
            retCountryArr[47] = Resources.Common.Constants.countryCocosIslands;
            retCountryArr[48] = Resources.Common.Constants.countryColombia;
            retCountryArr[49] = Resources.Common.Constants.countryComoros;
            // countryCongo at 50 and countryCook at 51 appear in the reverse order in the
            // nationality list, which also fills its index 52 with countryCongo a second time.
            retCountryArr[50] = Resources.Common.Constants.countryCongo;
            retCountryArr[51] = Resources.Common.Constants.countryCook;
            // From here each key sits one index lower than in the nationality list.
            // countryCostaRica is 52 here and 53 there, and countryDenmark is 59 here and 60
            // there. So an index n between 52 and 59 in this array matches index n + 1 in the
            // other, except where the keys differ outright, as with countryCzechRepublic at 57
            // against countryCzech at 58.
            retCountryArr[52] = Resources.Common.Constants.countryCostaRica;
            // This property name contains a non-ASCII letter, which C# allows in identifiers. Any
            // rename of the resource entry has to keep this name in step, or the build fails here.
            retCountryArr[53] = Resources.Common.Constants.countryCôtedIvoire;
            retCountryArr[54] = Resources.Common.Constants.countryCroatia;
            retCountryArr[55] = Resources.Common.Constants.countryCuba;
            retCountryArr[56] = Resources.Common.Constants.countryCyprus;
            retCountryArr[57] = Resources.Common.Constants.countryCzechRepublic;
            retCountryArr[58] = Resources.Common.Constants.countryCzechoslovakia;
            retCountryArr[59] = Resources.Common.Constants.countryDenmark;
            // countryDiegoGarciaIslands at 60 and countryDemocraticYemen at 61 fall outside letter
            // order and have no counterpart in the nationality list, which holds countryDjibouti
            // at 61 instead. Both lists line up again at 62 with countryDominica.
            retCountryArr[60] = Resources.Common.Constants.countryDiegoGarciaIslands;
            retCountryArr[61] = Resources.Common.Constants.countryDemocraticYemen;
            retCountryArr[62] = Resources.Common.Constants.countryDominica;
            retCountryArr[63] = Resources.Common.Constants.countryDominicanRepublic;
            // countryDarussalam is a different property from countryBruneiDarussalam at 33, so
            // these two slots get their text from two separate resources. The nationality list's
            // index 64 is countryDutch, and both lists share countryEastTimor, countryEcuador and
            // countryEgypt at 65 to 67.
            retCountryArr[64] = Resources.Common.Constants.countryDarussalam;
            retCountryArr[65] = Resources.Common.Constants.countryEastTimor;
            retCountryArr[66] = Resources.Common.Constants.countryEcuador;
            retCountryArr[67] = Resources.Common.Constants.countryEgypt;
            retCountryArr[68] = Resources.Common.Constants.countryElSalvador;
            retCountryArr[69] = Resources.Common.Constants.countryEquatorialGuinea;
            // countryEthiopia at 70 comes before countryEritrea at 71. The nationality list also
            // has countryEthiopia at 70 but no countryEritrea, and it places countryEstonia at 71,
            // one below its index 72 here.
            retCountryArr[70] = Resources.Common.Constants.countryEthiopia;
            retCountryArr[71] = Resources.Common.Constants.countryEritrea;
            retCountryArr[72] = Resources.Common.Constants.countryEstonia;
            // The nationality list uses countryEuropean at 72 for this entry, a separate property.
            // Its countryFaroeIslands is at 73, one below this list's 74.
            retCountryArr[73] = Resources.Common.Constants.countryEuropeanContinent;
            // countryFaroeIslands precedes countryFalklandIslands here. The nationality list uses
            // countryFalkland at 74 and adds countryFiji at 75, so the two lists meet again only
            // at countryFijiIslands, 76, and then share countryFinland and countryFrance at 77 and
            // 78.
            retCountryArr[74] = Resources.Common.Constants.countryFaroeIslands;
            retCountryArr[75] = Resources.Common.Constants.countryFalklandIslands;
            retCountryArr[76] = Resources.Common.Constants.countryFijiIslands;
            retCountryArr[77] = Resources.Common.Constants.countryFinland;
            retCountryArr[78] = Resources.Common.Constants.countryFrance;
            // The nationality list inserts countryFrench at 79, which pushes its
            // countryFrenchGuiana to 80. From here to countryGreenland the other list is one index
            // ahead: countryGabon is 82 here and 83 there, and countryGreenland is 89 here and 90
            // there.
            retCountryArr[79] = Resources.Common.Constants.countryFrenchGuiana;
            retCountryArr[80] = Resources.Common.Constants.countryFrenchPolynesia;
            retCountryArr[81] = Resources.Common.Constants.countryFrenchSouthernCountries;
            retCountryArr[82] = Resources.Common.Constants.countryGabon;
            retCountryArr[83] = Resources.Common.Constants.countryGambia;
            retCountryArr[84] = Resources.Common.Constants.countryGeorgia;
            retCountryArr[85] = Resources.Common.Constants.countryGermany;
            retCountryArr[86] = Resources.Common.Constants.countryGhana;
            retCountryArr[87] = Resources.Common.Constants.countryGibraltar;
            retCountryArr[88] = Resources.Common.Constants.countryGreece;
            retCountryArr[89] = Resources.Common.Constants.countryGreenland;
            // countryGrenada exists only in this list. Because the other list has no slot for it,
            // the two realign at 91, and countryGuadeloupe through countryHeardandMcDonaldIslands
            // hold indices 91 to 98 in both.
            retCountryArr[90] = Resources.Common.Constants.countryGrenada;
            retCountryArr[91] = Resources.Common.Constants.countryGuadeloupe;
            retCountryArr[92] = Resources.Common.Constants.countryGuam;
            retCountryArr[93] = Resources.Common.Constants.countryGuatemala;
            retCountryArr[94] = Resources.Common.Constants.countryGuinea;
            retCountryArr[95] = Resources.Common.Constants.countryGuineaBissau;
            retCountryArr[96] = Resources.Common.Constants.countryGuyana;
            retCountryArr[97] = Resources.Common.Constants.countryHaiti;
            retCountryArr[98] = Resources.Common.Constants.countryHeardandMcDonaldIslands;
            // countryHolySeeVaticancity has no entry in the nationality list, which goes straight
            // from index 98 to countryHonduras at 99. So from here through countryIsrael the other
            // list is one index behind: countryHonduras is 100 here and 99 there, and
            // countryIsrael is 109 here and 108 there.
            retCountryArr[99] = Resources.Common.Constants.countryHolySeeVaticancity;
            retCountryArr[100] = Resources.Common.Constants.countryHonduras;
            retCountryArr[101] = Resources.Common.Constants.countryHongKong;
            retCountryArr[102] = Resources.Common.Constants.countryHungary;
            retCountryArr[103] = Resources.Common.Constants.countryIceland;
            retCountryArr[104] = Resources.Common.Constants.countryIndia;
            retCountryArr[105] = Resources.Common.Constants.countryIndonesia;
            retCountryArr[106] = Resources.Common.Constants.countryIran;
            retCountryArr[107] = Resources.Common.Constants.countryIraq;
            retCountryArr[108] = Resources.Common.Constants.countryIreland;
            retCountryArr[109] = Resources.Common.Constants.countryIsrael;
            // countryItaly is also absent from the nationality list, which uses its 109 and 110
            // for countryIsraeli and countryIvorian. That closes the offset, and from
            // countryJamaica at 111 to countryKiribati at 116 both lists agree again.
            retCountryArr[110] = Resources.Common.Constants.countryItaly;
            retCountryArr[111] = Resources.Common.Constants.countryJamaica;
            retCountryArr[112] = Resources.Common.Constants.countryJapan;
            retCountryArr[113] = Resources.Common.Constants.countryJordan;
            retCountryArr[114] = Resources.Common.Constants.countryKazakhstan;
            retCountryArr[115] = Resources.Common.Constants.countryKenya;
            retCountryArr[116] = Resources.Common.Constants.countryKiribati;
            // The key begins with South but sits among the K entries, so a list shown in index
            // order puts it between countryKiribati and countryKuwait. The nationality list uses
            // countryKorea here, a separate property, while countryKuwait and countryKyrgyzstan
            // share 118 and 119.
            retCountryArr[117] = Resources.Common.Constants.countrySouthKorea;
            retCountryArr[118] = Resources.Common.Constants.countryKuwait;
            retCountryArr[119] = Resources.Common.Constants.countryKyrgyzstan;
            // The nationality list uses countryLao at this index, not countryLaos. Both lists
            // share countryLatvia through countryLiberia at 121 to 124.
            retCountryArr[120] = Resources.Common.Constants.countryLaos;
            retCountryArr[121] = Resources.Common.Constants.countryLatvia;
            retCountryArr[122] = Resources.Common.Constants.countryLebanon;
            retCountryArr[123] = Resources.Common.Constants.countryLesotho;
            retCountryArr[124] = Resources.Common.Constants.countryLiberia;
            // countryLibyanArabJamahiriya has no twin in the other list, which places
            // countryLiberian at 125 and a separate countryLibya at 126. That extra slot puts the
            // other list one index ahead from here: countryLiechtensteiner stands at 127 there
            // against countryLiechtenstein at 126 here, and countryLithuania is 127 here and 128
            // there, countryMacau 129 and 130.
            retCountryArr[125] = Resources.Common.Constants.countryLibyanArabJamahiriya;
            retCountryArr[126] = Resources.Common.Constants.countryLiechtenstein;
            retCountryArr[127] = Resources.Common.Constants.countryLithuania;
            retCountryArr[128] = Resources.Common.Constants.countryLuxembourg;
            retCountryArr[129] = Resources.Common.Constants.countryMacau;
            // Slots 130 and 131 both read countryMacedonia, so the returned array carries that
            // text twice, and a search by text such as Array.IndexOf stops at 130. The nationality
            // list holds countryMacedonia once, at 131, and both lists then hold countryMadagascar
            // at 132.
            retCountryArr[130] = Resources.Common.Constants.countryMacedonia;
            retCountryArr[131] = Resources.Common.Constants.countryMacedonia;
            retCountryArr[132] = Resources.Common.Constants.countryMadagascar;
            // For countryMalawi through countryMalta, 133 to 137 here, the nationality list uses
            // its own keys, countryMalagasy through countryMaltese, over 133 to 138. The keys
            // rejoin at countryMarshallIslands, which is 138 here and 139 there, and the other
            // list stays one index ahead through countryMontserrat, 148 here and 149 there.
            retCountryArr[133] = Resources.Common.Constants.countryMalawi;
            retCountryArr[134] = Resources.Common.Constants.countryMalaysia;
            retCountryArr[135] = Resources.Common.Constants.countryMaldives;
            retCountryArr[136] = Resources.Common.Constants.countryMali;
            retCountryArr[137] = Resources.Common.Constants.countryMalta;
            retCountryArr[138] = Resources.Common.Constants.countryMarshallIslands;
            retCountryArr[139] = Resources.Common.Constants.countryMartinique;
            retCountryArr[140] = Resources.Common.Constants.countryMauritania;
            retCountryArr[141] = Resources.Common.Constants.countryMauritius;
            retCountryArr[142] = Resources.Common.Constants.countryMayotte;
            retCountryArr[143] = Resources.Common.Constants.countryMexico;
            retCountryArr[144] = Resources.Common.Constants.countryMicronesia;
            retCountryArr[145] = Resources.Common.Constants.countryMoldova;
            retCountryArr[146] = Resources.Common.Constants.countryMonaco;
            retCountryArr[147] = Resources.Common.Constants.countryMongolia;
            retCountryArr[148] = Resources.Common.Constants.countryMontserrat;
            // The nationality list uses countryMoroccan at 150 for this entry and has no
            // countryMozambique, which is 150 here. Both lists then share countryMyanmar at 151.
            retCountryArr[149] = Resources.Common.Constants.countryMorocco;
            retCountryArr[150] = Resources.Common.Constants.countryMozambique;
            retCountryArr[151] = Resources.Common.Constants.countryMyanmar;
            // From countryMyanmar at 151 to countryPeru at 174, both lists sit at the same
            // indices. The nationality list swaps in its own keys at three of them:
            // countryNamibian at 152, countryNewzealand at 159 and countryPalestinian at 170.
            retCountryArr[152] = Resources.Common.Constants.countryNamibia;
            retCountryArr[153] = Resources.Common.Constants.countryNauru;
            retCountryArr[154] = Resources.Common.Constants.countryNepal;
            retCountryArr[155] = Resources.Common.Constants.countryNetherlands;
            retCountryArr[156] = Resources.Common.Constants.countryNetherlandsAntilles;
            retCountryArr[157] = Resources.Common.Constants.countryNeutralZoneSaudiArabiaIraq;
            retCountryArr[158] = Resources.Common.Constants.countryNewCaledonia;
            // countryNewZealand and the other list's countryNewzealand differ only in letter case.
            // C# identifiers are case-sensitive, so they are two distinct properties, and renaming
            // one never updates the other.
            retCountryArr[159] = Resources.Common.Constants.countryNewZealand;
            retCountryArr[160] = Resources.Common.Constants.countryNicaragua;
            retCountryArr[161] = Resources.Common.Constants.countryNiger;
            retCountryArr[162] = Resources.Common.Constants.countryNigeria;
            retCountryArr[163] = Resources.Common.Constants.countryNiue;
            retCountryArr[164] = Resources.Common.Constants.countryNorfolkIslands;
            retCountryArr[165] = Resources.Common.Constants.countryNorthernMarianaIslands;
            retCountryArr[166] = Resources.Common.Constants.countryNorway;
            retCountryArr[167] = Resources.Common.Constants.countryOman;
            retCountryArr[168] = Resources.Common.Constants.countryPakistan;
            retCountryArr[169] = Resources.Common.Constants.countryPalau;
            retCountryArr[170] = Resources.Common.Constants.countryPalestinianTerritory;
            retCountryArr[171] = Resources.Common.Constants.countryPanama;
            retCountryArr[172] = Resources.Common.Constants.countryPapuaNewGuinea;
            retCountryArr[173] = Resources.Common.Constants.countryParaguay;
            retCountryArr[174] = Resources.Common.Constants.countryPeru;
            // Indices 175 to 184 line up in both lists, yet the nationality list takes eight of
            // these ten slots from its own keys, countryPhilippine through countryRwandan. Only
            // countryPitcairn at 176 and countryQatar at 180 are shared.
            retCountryArr[175] = Resources.Common.Constants.countryPhilippines;
            retCountryArr[176] = Resources.Common.Constants.countryPitcairn;
            retCountryArr[177] = Resources.Common.Constants.countryPoland;
            retCountryArr[178] = Resources.Common.Constants.countryPortugal;
            retCountryArr[179] = Resources.Common.Constants.countryPuertoRico;
            retCountryArr[180] = Resources.Common.Constants.countryQatar;
            // This is another non-ASCII identifier, like the one at 53. The nationality list's 181
            // reads countryReunionese, an ASCII-only key, so that method does not depend on this
            // one.
            retCountryArr[181] = Resources.Common.Constants.countryRéunion;
            retCountryArr[182] = Resources.Common.Constants.countryRomania;
            retCountryArr[183] = Resources.Common.Constants.countryRussianFederation;
            retCountryArr[184] = Resources.Common.Constants.countryRwanda;
            // countrySaintHelena through countrySaoTomeandPrincipe, 185 to 192, are the same keys
            // at the same indices in both lists.
            retCountryArr[185] = Resources.Common.Constants.countrySaintHelena;
            retCountryArr[186] = Resources.Common.Constants.countrySaintKittsandNevis;
            retCountryArr[187] = Resources.Common.Constants.countrySaintLucia;
            retCountryArr[188] = Resources.Common.Constants.countrySaintPierreandMiquelon;
            retCountryArr[189] = Resources.Common.Constants.countrySaintVincentandGrenadines;
            retCountryArr[190] = Resources.Common.Constants.countrySamoa;
            retCountryArr[191] = Resources.Common.Constants.countrySanMarino;
            retCountryArr[192] = Resources.Common.Constants.countrySaoTomeandPrincipe;
            // The nationality list reads countrySaudi here and countrySerbia at 195, where this
            // list has countrySaudiArabia and countrySerbiaandMontenegro. countrySenegal,
            // countrySeychelles and countrySierraLeone share 194, 196 and 197 in both.
            retCountryArr[193] = Resources.Common.Constants.countrySaudiArabia;
            retCountryArr[194] = Resources.Common.Constants.countrySenegal;
            retCountryArr[195] = Resources.Common.Constants.countrySerbiaandMontenegro;
            retCountryArr[196] = Resources.Common.Constants.countrySeychelles;
            retCountryArr[197] = Resources.Common.Constants.countrySierraLeone;
            // countrySingapore has no slot in the nationality list, so from here on the other list
            // is one index behind. countrySlovakia is 199 here and 198 there, and
            // countrySolomonIslands is 201 here and 200 there, which is that list's final slot.
            retCountryArr[198] = Resources.Common.Constants.countrySingapore;
            retCountryArr[199] = Resources.Common.Constants.countrySlovakia;
            retCountryArr[200] = Resources.Common.Constants.countrySlovenia;
            retCountryArr[201] = Resources.Common.Constants.countrySolomonIslands;
            // From countrySomalia at 202 to the end at 243, no key appears in the nationality list
            // at all. Index 201 is already past the end of that array, so one counter used on both
            // arrays throws IndexOutOfRangeException on the shorter one once it passes 200.
            retCountryArr[202] = Resources.Common.Constants.countrySomalia;
            retCountryArr[203] = Resources.Common.Constants.countrySouthAfrica;
            retCountryArr[204] = Resources.Common.Constants.countrySouthGeorgiaandtheSouthSandwichIslands;
            retCountryArr[205] = Resources.Common.Constants.countrySpain;
            retCountryArr[206] = Resources.Common.Constants.countrySriLanka;
            retCountryArr[207] = Resources.Common.Constants.countrySudan;
            retCountryArr[208] = Resources.Common.Constants.countrySuriname;
            retCountryArr[209] = Resources.Common.Constants.countrySvalbardandJanMayenIslands;
            retCountryArr[210] = Resources.Common.Constants.countrySwaziland;
            retCountryArr[211] = Resources.Common.Constants.countrySweden;
            retCountryArr[212] = Resources.Common.Constants.countrySwitzerland;
            retCountryArr[213] = Resources.Common.Constants.countrySyria;
            // Slots 214 and 215 both read countryTaiwan, so that text appears twice in a row, and
            // a search by text finds 214. countryTajikistan follows at 216.
            retCountryArr[214] = Resources.Common.Constants.countryTaiwan;
            retCountryArr[215] = Resources.Common.Constants.countryTaiwan;
            retCountryArr[216] = Resources.Common.Constants.countryTajikistan;
            retCountryArr[217] = Resources.Common.Constants.countryTanzania;
            retCountryArr[218] = Resources.Common.Constants.countryThailand;
            retCountryArr[219] = Resources.Common.Constants.countryTimorLeste;
            retCountryArr[220] = Resources.Common.Constants.countryTogo;
            retCountryArr[221] = Resources.Common.Constants.countryTokelau;
            retCountryArr[222] = Resources.Common.Constants.countryTonga;
            retCountryArr[223] = Resources.Common.Constants.countryTrinidadandTobago;
            retCountryArr[224] = Resources.Common.Constants.countryTunisia;
            retCountryArr[225] = Resources.Common.Constants.countryTurkey;
            retCountryArr[226] = Resources.Common.Constants.countryTurkmenistan;
            retCountryArr[227] = Resources.Common.Constants.countryTurksandCaicosIslands;
            retCountryArr[228] = Resources.Common.Constants.countryTuvalu;
            // countryUSVirginIslands at 229 comes before countryUganda at 230.
            // countryUnitedStatesMinorOutlyingIslands follows countryUnitedStates at 234.
            retCountryArr[229] = Resources.Common.Constants.countryUSVirginIslands;
            retCountryArr[230] = Resources.Common.Constants.countryUganda;
            retCountryArr[231] = Resources.Common.Constants.countryUkraine;
            retCountryArr[232] = Resources.Common.Constants.countryUnitedKingdom;
            retCountryArr[233] = Resources.Common.Constants.countryUnitedStates;
            retCountryArr[234] = Resources.Common.Constants.countryUnitedStatesMinorOutlyingIslands;
            retCountryArr[235] = Resources.Common.Constants.countryUruguay;
            retCountryArr[236] = Resources.Common.Constants.countryUzbekistan;
            retCountryArr[237] = Resources.Common.Constants.countryVanuatu;
            retCountryArr[238] = Resources.Common.Constants.countryVenezuela;
            retCountryArr[239] = Resources.Common.Constants.countryVietNam;
            retCountryArr[240] = Resources.Common.Constants.countryWallisandFutunaIslands;
            retCountryArr[241] = Resources.Common.Constants.countryWesternSahara;
            // countryYemenArabRepublic is a separate property from countryDemocraticYemen at 61,
            // so these are two independent slots far apart in index order.
            retCountryArr[242] = Resources.Common.Constants.countryYemenArabRepublic;
            // Last slot: 243 is the highest index that fits the 244 declared for retCountryArr. An
            // entry appended after this one goes to 244 and needs the field size raised to 245.
            // Every index from 0 to 243 is assigned above, so this method leaves no slot at its
            // default null.
            retCountryArr[243] = Resources.Common.Constants.countryDemocraticRepublicOfCongo;
          
            // Callers get the live field. On each call on the same instance, the same positions
            // are rewritten with whatever the resource properties return at that time.
            return retCountryArr;
        }

        /// <summary>
        /// Returns a 201-entry list in the same way as GetCountryList: the instance field is filled
        /// and handed back by reference, so copy it before editing. It uses the same resource
        /// class. Many slots reuse the country keys, while others use adjective keys such as
        /// countryMaltese or countryRussian. The key named in each assignment is the only thing
        /// that decides which kind a slot holds.
        /// </summary>
        public string[] GetNationality()
        {
            // The first sixteen slots, 0 to 15, name the same keys at the same indices as the
            // country list. After that the positions no longer line up between the two arrays, so
            // an index taken from one cannot be used to read the other.
            retNationArr[0] = Resources.Common.Constants.countryArabEmirates;
            retNationArr[1] = Resources.Common.Constants.countryAlland;
            retNationArr[2] = Resources.Common.Constants.countryAfghanistan;
            retNationArr[3] = Resources.Common.Constants.countryAlbania;
            retNationArr[4] = Resources.Common.Constants.countryAlgeria;
            retNationArr[5] = Resources.Common.Constants.countryAmericanSamoa;
            retNationArr[6] = Resources.Common.Constants.countryAndorra;
            retNationArr[7] = Resources.Common.Constants.countryAngola;
            retNationArr[8] = Resources.Common.Constants.countryAnguilla;
            retNationArr[9] = Resources.Common.Constants.countryAntarctica;
            retNationArr[10] = Resources.Common.Constants.countryAntiguaandBarbuda;
            retNationArr[11] = Resources.Common.Constants.countryArgentina;
            retNationArr[12] = Resources.Common.Constants.countryArmenia;
            retNationArr[13] = Resources.Common.Constants.countryAruba;
            retNationArr[14] = Resources.Common.Constants.countryAustralia;
            retNationArr[15] = Resources.Common.Constants.countryAustria;
            // This is where the two arrays part ways. Index 16 is countryAzerbaijan here but
            // countryBahamas in the country list, and index 17 holds the reverse. Code that pairs
            // a country with a nationality must match on the text or on a key, not on a shared
            // index.
            retNationArr[16] = Resources.Common.Constants.countryAzerbaijan;
            retNationArr[17] = Resources.Common.Constants.countryBahamas;
            retNationArr[18] = Resources.Common.Constants.countryBahrein;
            retNationArr[19] = Resources.Common.Constants.countryBangladesh;
            retNationArr[20] = Resources.Common.Constants.countryBarbados;
            retNationArr[21] = Resources.Common.Constants.countryBelarus;
            retNationArr[22] = Resources.Common.Constants.countryBelgium;
            retNationArr[23] = Resources.Common.Constants.countryBelize;
            retNationArr[24] = Resources.Common.Constants.countryBenin;
            retNationArr[25] = Resources.Common.Constants.countryBermuda;
            retNationArr[26] = Resources.Common.Constants.countryBhutan;
            retNationArr[27] = Resources.Common.Constants.countryBolivia;
            retNationArr[28] = Resources.Common.Constants.countryBosniaandHerzegovina;
            retNationArr[29] = Resources.Common.Constants.countryBotswana;
            retNationArr[30] = Resources.Common.Constants.countryBouvetIsland;
            retNationArr[31] = Resources.Common.Constants.countryBrazil;
            retNationArr[32] = Resources.Common.Constants.countryBritishVirginIslands;
            retNationArr[33] = Resources.Common.Constants.countryBruneiDarussalam;
            retNationArr[34] = Resources.Common.Constants.countryBulgaria;
            retNationArr[35] = Resources.Common.Constants.countryBurkinaFaso;
            retNationArr[36] = Resources.Common.Constants.countryBurundi;
            retNationArr[37] = Resources.Common.Constants.countryCambodia;
            retNationArr[38] = Resources.Common.Constants.countryCameroon;
            retNationArr[39] = Resources.Common.Constants.countryCanada;
            retNationArr[40] = Resources.Common.Constants.countryCapeVerde;
            retNationArr[41] = Resources.Common.Constants.countryCayman;
            retNationArr[42] = Resources.Common.Constants.countryCentralAfricanRepublic;
            retNationArr[43] = Resources.Common.Constants.countryChad;
            retNationArr[44] = Resources.Common.Constants.countryChile;
            retNationArr[45] = Resources.Common.Constants.countryChina;
            retNationArr[46] = Resources.Common.Constants.countryChristmasIsland;
            retNationArr[47] = Resources.Common.Constants.countryCocosIslands;
            retNationArr[48] = Resources.Common.Constants.countryColombia;
            retNationArr[49] = Resources.Common.Constants.countryComoros;
            retNationArr[50] = Resources.Common.Constants.countryCook;
            // countryCongo fills both 51 and 52 here, so the text appears twice and a search by
            // text stops at 51. countryCook comes first, at 50.
            retNationArr[51] = Resources.Common.Constants.countryCongo;
            retNationArr[52] = Resources.Common.Constants.countryCongo;
            retNationArr[53] = Resources.Common.Constants.countryCostaRica;
            // This reads the same non-ASCII property as the country list's index 53, so renaming
            // that resource breaks the build in both methods at once.
            retNationArr[54] = Resources.Common.Constants.countryCôtedIvoire;
            retNationArr[55] = Resources.Common.Constants.countryCroatia;
            retNationArr[56] = Resources.Common.Constants.countryCuba;
            retNationArr[57] = Resources.Common.Constants.countryCyprus;
            retNationArr[58] = Resources.Common.Constants.countryCzech;
            retNationArr[59] = Resources.Common.Constants.countryCzechoslovakia;
            retNationArr[60] = Resources.Common.Constants.countryDenmark;
            // countryDjibouti is assigned only in this method. No index in the country list reads
            // it, so a value chosen from here has no country entry with the same key.
            retNationArr[61] = Resources.Common.Constants.countryDjibouti;
            retNationArr[62] = Resources.Common.Constants.countryDominica;
            retNationArr[63] = Resources.Common.Constants.countryDominican;
            // countryDutch is assigned only in this method, and it is placed at 64 by its literal
            // index between countryDominican and countryEastTimor.
            retNationArr[64] = Resources.Common.Constants.countryDutch;
            retNationArr[65] = Resources.Common.Constants.countryEastTimor;
            retNationArr[66] = Resources.Common.Constants.countryEcuador;
            retNationArr[67] = Resources.Common.Constants.countryEgypt;
            // countryEl and countryEquatorial, at 68 and 69, are separate properties from the
            // country list's countryElSalvador and countryEquatorialGuinea at the same indices. A
            // text match between the lists at these slots holds only if the resources return the
            // same strings.
            retNationArr[68] = Resources.Common.Constants.countryEl;
            retNationArr[69] = Resources.Common.Constants.countryEquatorial;
            retNationArr[70] = Resources.Common.Constants.countryEthiopia;
            retNationArr[71] = Resources.Common.Constants.countryEstonia;
            retNationArr[72] = Resources.Common.Constants.countryEuropean;
            retNationArr[73] = Resources.Common.Constants.countryFaroeIslands;
            retNationArr[74] = Resources.Common.Constants.countryFalkland;
            // countryFiji at 75 and countryFijiIslands at 76 are two separate properties, and both
            // are assigned. Only the second is also read by the country list.
            retNationArr[75] = Resources.Common.Constants.countryFiji;
            retNationArr[76] = Resources.Common.Constants.countryFijiIslands;
            retNationArr[77] = Resources.Common.Constants.countryFinland;
            retNationArr[78] = Resources.Common.Constants.countryFrance;
            retNationArr[79] = Resources.Common.Constants.countryFrench;
            retNationArr[80] = Resources.Common.Constants.countryFrenchGuiana;
            retNationArr[81] = Resources.Common.Constants.countryFrenchPolynesia;
            retNationArr[82] = Resources.Common.Constants.countryFrenchSouthernCountries;
            retNationArr[83] = Resources.Common.Constants.countryGabon;
            retNationArr[84] = Resources.Common.Constants.countryGambia;
            retNationArr[85] = Resources.Common.Constants.countryGeorgia;
            retNationArr[86] = Resources.Common.Constants.countryGermany;
            retNationArr[87] = Resources.Common.Constants.countryGhana;
            retNationArr[88] = Resources.Common.Constants.countryGibraltar;
            retNationArr[89] = Resources.Common.Constants.countryGreece;
            retNationArr[90] = Resources.Common.Constants.countryGreenland;
            retNationArr[91] = Resources.Common.Constants.countryGuadeloupe;
            retNationArr[92] = Resources.Common.Constants.countryGuam;
            retNationArr[93] = Resources.Common.Constants.countryGuatemala;
            retNationArr[94] = Resources.Common.Constants.countryGuinea;
            retNationArr[95] = Resources.Common.Constants.countryGuineaBissau;
            retNationArr[96] = Resources.Common.Constants.countryGuyana;
            retNationArr[97] = Resources.Common.Constants.countryHaiti;
            retNationArr[98] = Resources.Common.Constants.countryHeardandMcDonaldIslands;
            retNationArr[99] = Resources.Common.Constants.countryHonduras;
            retNationArr[100] = Resources.Common.Constants.countryHongKong;
            retNationArr[101] = Resources.Common.Constants.countryHungary;
            retNationArr[102] = Resources.Common.Constants.countryIceland;
            retNationArr[103] = Resources.Common.Constants.countryIndia;
            retNationArr[104] = Resources.Common.Constants.countryIndonesia;
            retNationArr[105] = Resources.Common.Constants.countryIran;
            retNationArr[106] = Resources.Common.Constants.countryIraq;
            retNationArr[107] = Resources.Common.Constants.countryIreland;
            retNationArr[108] = Resources.Common.Constants.countryIsrael;
            // countryIsrael at 108 and countryIsraeli at 109 are two separate properties, and both
            // are assigned here. The country list reads only the first. The same pattern occurs
            // with countryLiberia and countryLiberian at 124 and 125.
            retNationArr[109] = Resources.Common.Constants.countryIsraeli;
            retNationArr[110] = Resources.Common.Constants.countryIvorian;
            retNationArr[111] = Resources.Common.Constants.countryJamaica;
            retNationArr[112] = Resources.Common.Constants.countryJapan;
            retNationArr[113] = Resources.Common.Constants.countryJordan;
            retNationArr[114] = Resources.Common.Constants.countryKazakhstan;
            retNationArr[115] = Resources.Common.Constants.countryKenya;
            retNationArr[116] = Resources.Common.Constants.countryKiribati;
            retNationArr[117] = Resources.Common.Constants.countryKorea;
            retNationArr[118] = Resources.Common.Constants.countryKuwait;
            retNationArr[119] = Resources.Common.Constants.countryKyrgyzstan;
            retNationArr[120] = Resources.Common.Constants.countryLao;
            retNationArr[121] = Resources.Common.Constants.countryLatvia;
            retNationArr[122] = Resources.Common.Constants.countryLebanon;
            retNationArr[123] = Resources.Common.Constants.countryLesotho;
            retNationArr[124] = Resources.Common.Constants.countryLiberia;
            retNationArr[125] = Resources.Common.Constants.countryLiberian;
            retNationArr[126] = Resources.Common.Constants.countryLibya;
            retNationArr[127] = Resources.Common.Constants.countryLiechtensteiner;
            retNationArr[128] = Resources.Common.Constants.countryLithuania;
            retNationArr[129] = Resources.Common.Constants.countryLuxembourg;
            retNationArr[130] = Resources.Common.Constants.countryMacau;
            retNationArr[131] = Resources.Common.Constants.countryMacedonia;
            retNationArr[132] = Resources.Common.Constants.countryMadagascar;
            retNationArr[133] = Resources.Common.Constants.countryMalagasy;
            retNationArr[134] = Resources.Common.Constants.countryMalawian;
            retNationArr[135] = Resources.Common.Constants.countryMalaysian;
            retNationArr[136] = Resources.Common.Constants.countryMaldivan;
            retNationArr[137] = Resources.Common.Constants.countryMalian;
            retNationArr[138] = Resources.Common.Constants.countryMaltese;
            retNationArr[139] = Resources.Common.Constants.countryMarshallIslands;
            retNationArr[140] = Resources.Common.Constants.countryMartinique;
            retNationArr[141] = Resources.Common.Constants.countryMauritania;
            retNationArr[142] = Resources.Common.Constants.countryMauritius;
            retNationArr[143] = Resources.Common.Constants.countryMayotte;
            retNationArr[144] = Resources.Common.Constants.countryMexico;
            retNationArr[145] = Resources.Common.Constants.countryMicronesia;
            retNationArr[146] = Resources.Common.Constants.countryMoldova;
            retNationArr[147] = Resources.Common.Constants.countryMonaco;
            retNationArr[148] = Resources.Common.Constants.countryMongolia;
            retNationArr[149] = Resources.Common.Constants.countryMontserrat;
            retNationArr[150] = Resources.Common.Constants.countryMoroccan;
            retNationArr[151] = Resources.Common.Constants.countryMyanmar;
            retNationArr[152] = Resources.Common.Constants.countryNamibian;
            retNationArr[153] = Resources.Common.Constants.countryNauru;
            retNationArr[154] = Resources.Common.Constants.countryNepal;
            retNationArr[155] = Resources.Common.Constants.countryNetherlands;
            retNationArr[156] = Resources.Common.Constants.countryNetherlandsAntilles;
            retNationArr[157] = Resources.Common.Constants.countryNeutralZoneSaudiArabiaIraq;
            retNationArr[158] = Resources.Common.Constants.countryNewCaledonia;
            retNationArr[159] = Resources.Common.Constants.countryNewzealand;
            retNationArr[160] = Resources.Common.Constants.countryNicaragua;
            retNationArr[161] = Resources.Common.Constants.countryNiger;
            retNationArr[162] = Resources.Common.Constants.countryNigeria;
            retNationArr[163] = Resources.Common.Constants.countryNiue;
            retNationArr[164] = Resources.Common.Constants.countryNorfolkIslands;
            retNationArr[165] = Resources.Common.Constants.countryNorthernMarianaIslands;
            retNationArr[166] = Resources.Common.Constants.countryNorway;
            retNationArr[167] = Resources.Common.Constants.countryOman;
            retNationArr[168] = Resources.Common.Constants.countryPakistan;
            retNationArr[169] = Resources.Common.Constants.countryPalau;
            retNationArr[170] = Resources.Common.Constants.countryPalestinian;
            retNationArr[171] = Resources.Common.Constants.countryPanama;
            retNationArr[172] = Resources.Common.Constants.countryPapuaNewGuinea;
            retNationArr[173] = Resources.Common.Constants.countryParaguay;
            retNationArr[174] = Resources.Common.Constants.countryPeru;
            retNationArr[175] = Resources.Common.Constants.countryPhilippine;
            retNationArr[176] = Resources.Common.Constants.countryPitcairn;
            retNationArr[177] = Resources.Common.Constants.countryPolish;
            // The key is spelled countryPortugese and has to match the resource class exactly as
            // written. The country list's countryPortugal at this same index is a different
            // property.
            retNationArr[178] = Resources.Common.Constants.countryPortugese;
            retNationArr[179] = Resources.Common.Constants.countryPuertoricanNationality;
            retNationArr[180] = Resources.Common.Constants.countryQatar;
            retNationArr[181] = Resources.Common.Constants.countryReunionese;
            retNationArr[182] = Resources.Common.Constants.countryRomanian;
            retNationArr[183] = Resources.Common.Constants.countryRussian;
            retNationArr[184] = Resources.Common.Constants.countryRwandan;
            retNationArr[185] = Resources.Common.Constants.countrySaintHelena;
            retNationArr[186] = Resources.Common.Constants.countrySaintKittsandNevis;
            retNationArr[187] = Resources.Common.Constants.countrySaintLucia;
            retNationArr[188] = Resources.Common.Constants.countrySaintPierreandMiquelon;
            retNationArr[189] = Resources.Common.Constants.countrySaintVincentandGrenadines;
            retNationArr[190] = Resources.Common.Constants.countrySamoa;
            retNationArr[191] = Resources.Common.Constants.countrySanMarino;
            retNationArr[192] = Resources.Common.Constants.countrySaoTomeandPrincipe;
            retNationArr[193] = Resources.Common.Constants.countrySaudi;
            retNationArr[194] = Resources.Common.Constants.countrySenegal;
            retNationArr[195] = Resources.Common.Constants.countrySerbia;
            retNationArr[196] = Resources.Common.Constants.countrySeychelles;
            retNationArr[197] = Resources.Common.Constants.countrySierraLeone;
            retNationArr[198] = Resources.Common.Constants.countrySlovakia;
            retNationArr[199] = Resources.Common.Constants.countrySlovenia;
            // Last slot: 200 is the highest index that fits the 201 declared for retNationArr.
            // This list ends at countrySolomonIslands, while the country list goes on to index
            // 243. An entry added after this one needs the field size raised to 202.
            retNationArr[200] = Resources.Common.Constants.countrySolomonIslands;
            // Same array object on every call, rewritten in place each time.
            return retNationArr;
        }
    }
}
