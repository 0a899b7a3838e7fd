/*
 * Parses, converts and formats CSS-style lengths. ReadNumberAndUnitDecimal splits a string into
 * its leading number and unit suffix. GetNumberInUnits adds the border keywords thin, medium and
 * thick and passes the number to ConvertToUnit, which routes every unit through points or
 * millimetres to the target. Int, Pixels and OrNegative variants wrap these calls,
 * GetTwoNumbersInUnit applies them to a pair, and two tables map HTML unit names to Czech words
 * and back.
 */
using System;
using System.Web;
using ME.Ut;
using System.Web.UI;
using ME.DNS.ResourceRecord;
using System.Security.Cryptography.X509Certificates;

namespace ME.Ut
{
public class Units
{
    private Units() { }

    /// <summary>
    /// Konvrtuje hodnotu z daného měřítka (mm, cm, ..., px,...) na jiné. 
    /// </summary>
    public static decimal ConvertToUnit(decimal valSrc, string strSrcUnit, string strTgtUnit)
    {
        // Units compare case-insensitively, so 'PX' to 'px' returns the value untouched.
        if (string.Compare(strSrcUnit, strTgtUnit, true) == 0) return valSrc;
        // Optimize
        if (valSrc == 0) return 0;

        // Nejdříve odstraníme zdrojové měřítko.
        switch (Text.ToLower(strSrcUnit))
        {
        // Inches, picas and pixels become points at 72 pt per inch, 12 pt per pica and 0.75 pt per
        // pixel, then use the point table.
        case "in":
            valSrc = valSrc * 72;
            goto case "pt";
        case "pc":
            valSrc = valSrc * 12;
            goto case "pt";
        // An empty unit counts as pixels, so a bare 8 means 6pt.
        case "":
        case "px":
            valSrc = valSrc * (decimal)0.75;
            goto case "pt";
        // Centimetres become millimetres first; e.g. 2cm to pt gives 20mm, then 20 / 25.4 * 72 ≈
        // 56.69.
        case "cm":
            valSrc = valSrc * 10;
            goto case "mm";
        case "pt":
            switch (Text.ToLower(strTgtUnit))
            {
            case "in":
                return valSrc / 72;
            case "pc":
                return valSrc / 12;
            case "px":
                return valSrc / (decimal)0.75;
            case "pt":
                return valSrc;
            case "cm":
                return valSrc / 72 * (decimal)2.54;
            case "mm":
                return valSrc / 72 * (decimal)25.4;
            default:
                System.Diagnostics.Debug.Assert(false);
                return 0;
            }
        case "mm":
            switch (Text.ToLower(strTgtUnit))
            {
            case "pt":
                return valSrc / (decimal)25.4 * 72;
            case "in":
                return valSrc / (decimal)25.4;
            case "pc":
                // The millimetre table goes through inches, assuming 6 picas and 96 pixels per
                // inch.
                return valSrc / (decimal)25.4 * 6;
            case "px":
                return valSrc / (decimal)25.4 * 96;
            case "cm":
                return valSrc / 10;
            case "mm":
                return valSrc;
            default:
                System.Diagnostics.Debug.Assert(false);
                return 0;
            }
        // An unknown source or target unit fails the debug assertion and otherwise yields 0.
        default:
            System.Diagnostics.Debug.Assert(false);
            return 0;
        }
    }

    ////////////////////////////////////////////

    public static string SetTwoNumbersInUnit(decimal dVal1, decimal dVal2, string strUnit)
    {
        // Produces text such as '10px 20px'.
        return Convert.ToString(dVal1) + strUnit + " " + Convert.ToString(dVal2) + strUnit;
    }

    ////////////////////////////////////////////////////
    public static void GetTwoNumbersInUnit(string strData, string strUnit, out decimal[] arrOut)
    {
        arrOut = new decimal[2];
        if (strData == null || strData == "")
        {
            arrOut[0] = 0;
            arrOut[1] = 1;
        }
        else
        {
            // The index pairs bound the first two whitespace-separated tokens; each is parsed only
            // when its range is non-empty.
            int nStart1 = Text.SkipWhiteChars(strData, 0);
            int nEnd1 = Text.SkipNonWhiteChars(strData, nStart1);
            int nStart2 = Text.SkipWhiteChars(strData, nEnd1);
            int nEnd2 = Text.SkipNonWhiteChars(strData, nStart2);
            if (nStart1 < nEnd1)
                arrOut[0] = GetNumberInUnits(strData.Substring(nStart1, nEnd1 - nStart1), strUnit);
            else
                arrOut[0] = 0;
            // A single token fills both slots, so '10px' to px gives [10, 10].
            if (nStart2 < nEnd2)
                arrOut[1] = GetNumberInUnits(strData.Substring(nStart2, nEnd2 - nStart2), strUnit);
            else arrOut[1] = arrOut[0];
        }
    }



    /// <summary>
    /// The unit comes as a Czech word and is mapped to its HTML form, e.g. 5 and 'pixelů' give
    /// '5px'.
    /// </summary>
    public static string CreateNumberAndUnitCZ(decimal decValue, string strUnit)
    {
        return Convert.ToString(decValue) + UnitsCzechToHtml(strUnit);
    }

    public static string CreateNumberAndUnit(decimal decValue, string strUnit)
    {
        return Convert.ToString(decValue) + strUnit;
    }

    /// <summary>
    /// Input is trimmed and lower-cased; any unit outside the listed cases fails the debug
    /// assertion and yields an empty string.
    /// </summary>
    public static string UnitsHtmlToCzech(string strHtmlUnit)
    {
        if (strHtmlUnit == null || strHtmlUnit.Length == 0) return "";
        switch (strHtmlUnit.Trim().ToLower())
        {
        case "%":
            return "%";
        case "pt":
            return "bodů";
        case "px":
            return "pixelů";
        case "auto":
            return "auto";
        default:
            System.Diagnostics.Debug.Assert(false, "Not implemented");
            return "";
        }
    }

    public static string UnitsCzechToHtml(string strCzechUnit)
    {
        if (strCzechUnit == null || strCzechUnit.Length == 0) return "";
        switch (strCzechUnit.Trim().ToLower())
        {
        case "%":
            return "%";
        case "bodů":
            return "pt";
        case "pixelů":
            return "px";
        case "auto":
        case "automatický":
            return "auto";
        default:
            System.Diagnostics.Debug.Assert(false, "Not implemented");
            return "";
        }
    }

    /// <summary>
    /// Velikost v daných jednotkách. Jestliže je zadáno "auto" tak vrací 
    /// zajištuje, že hodnota které nebyla určena bylo ve výsledku -1
    /// </summary>
    public static decimal GetNumberInUnitsOrNegative(string strVal, string strTargetUnit)
    {
        // The 'auto' check is exact and case-sensitive; -1 marks an unset size.
        if (strVal == "auto") return -1; 	// not set
        if (Text.IsNotEmpty(strVal)) return GetNumberInUnits(strVal, strTargetUnit);
        return -1;							// not set
    }

    public static int GetNumberInPixels(string strVal)
    {
        // The cast truncates toward zero: '1pt' becomes 1.333px, then 1.
        return (int)GetNumberInUnits(strVal, "px");
    }

    /// <summary>
    /// Velikost v daných jednotkách. Jestliže je zadáno "auto" tak vrací 0
    /// </summary>
    public static decimal GetNumberInUnits(string strVal, string strTargetUnit)
    {
        // Pixels is the unit for the keyword widths; the default branch overwrites it with the
        // parsed suffix.
        string strSrcUnit = "px";

        if (strVal == null)
            strVal = "0";

        decimal dVal;
        switch (Text.ToLower(strVal))
        {
        // Keywords map to fixed pixel widths, so 'medium' to pt gives 4 * 0.75 = 3.
        case "thin":
            dVal = 2;
            break;
        case "medium":
            dVal = 4;
            break;
        case "thick":
            dVal = 6;
            break;
        default:
            dVal = ReadNumberAndUnitDecimal(strVal, out strSrcUnit);
            break;
        }

        return ConvertToUnit(dVal, strSrcUnit, strTargetUnit);
    }

    public static int GetNumberInUnitsInt(string strVal, string strTargetUnit)
    {
        // Convert.ToInt32 rounds to nearest with halves to even, so '2pt' gives 2.666px, then 3.
        return Convert.ToInt32(GetNumberInUnits(strVal, strTargetUnit));
    }


    public static string SetNumberAndUnit(decimal dVal, string strUnit)
    {
        return Convert.ToString(dVal) + strUnit;
    }

    public static int ReadNumberAndUnitInt(string strVal, out string strUnit)
    {
        return (int)ReadNumberAndUnitDecimal(strVal, out strUnit);
    }

    public static double ReadNumberAndUnitDouble(string strVal, out string strUnit)
    {
        return (double)ReadNumberAndUnitDecimal(strVal, out strUnit);
    }


    public static decimal ReadNumberAndUnitDecimal(string strVal, out string strUnit)
    {
        if (strVal == null)
        {
            strUnit = "";
            return 0;
        }
        strVal = strVal.Trim();
        int nLastNum = strVal.Length;

        // Najdi první nečíselný znak.
        int nCur = 0;
        // The number is the longest leading run of digits and dots, so '12.5 pt' splits at index 4
        // into '12.5' and the trimmed unit 'pt'.
        for (; nCur < nLastNum; nCur++)
        {
            if (!char.IsDigit(strVal[nCur]) && strVal[nCur] != '.')
            {
                break;
            }
        }

        // A value with no leading digit or dot, such as 'auto', fails this assertion and passes an
        // empty number part to ToDecimal.
        System.Diagnostics.Debug.Assert(nCur > 0, "Tohle by mělo být číslo, ale není");
        strUnit = strVal.Substring(nCur).Trim();
        return ME.Ut.DataConversion.ToDecimal(strVal.Substring(0, nCur));
    }
}
}
