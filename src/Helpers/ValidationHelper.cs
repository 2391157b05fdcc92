/*
 * Form field validators that each return null when the input is acceptable, or a localized message
 * describing the first failed check. Checks run in a fixed order, so only one message is returned
 * even if several rules fail. Email, SAP and NI checks look at the raw text. The mobile check
 * first strips everything but digits and '+'.
 */
using ValviRel.Mobile.Resources;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValviRel.Mobile.Helpers;

public class ValidationHelper
{
    /// <summary>
    /// After rejecting the listed two-letter prefixes, it needs two letters from restricted ranges,
    /// then six digits that may have whitespace around them. The text must end with one letter A–D
    /// or a single whitespace character.
    /// </summary>
    private static readonly string NIRegex = @"^(?!BG)(?!GB)(?!NK)(?!KN)(?!TN)(?!NT)(?!ZZ)(?:[A-CEGHJ-PR-TW-Z][A-CEGHJ-NPR-TW-Z])(?:\s*\d\s*){6}([A-D]|\s)$";

    public string ValidatePassword(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            return CoreStringResources.Login_Validation_Password_Required;
        }

        return null;
    }

    public string ValidateEmail(string email)
    {
        //1st check for empty email
        if (string.IsNullOrEmpty(email))
        {
            return CoreStringResources.Validation_Email_Required;
        }

        //2nd check for '@' symbol
        if (!email.Contains("@") && !email.Contains("(at)"))
        {
            return CoreStringResources.Validation_Email_RequiredAtSymbol;
        }

        //3rd check the email structure is correct
        var atSplitArray = email.Split(new Char[] { '@' },StringSplitOptions.RemoveEmptyEntries);
        // "(at)" is accepted as an alternative to '@', so both separators are split and either may
        // supply the two parts.
        var atTextSplitArray = email.Split(new string[] { "(at)" }, StringSplitOptions.RemoveEmptyEntries);

        if((atSplitArray.Length < 2 && atTextSplitArray.Length <2) || !email.Contains('.'))
        {
            return CoreStringResources.Validation_Email_Invalid;
        }

        return null;
    }

    public string ValidateEmailsMatch(string email,string confirmEmail)
    {
        // Ordinal, case-sensitive comparison; two nulls count as matching.
        if (!string.Equals(email, confirmEmail))
        {
            return CoreStringResources.Validation_Email_Confirm_Must_Match;
        }
        return null;
    }
    
    public string ValidateSAPNumber(string sapNumber)
    {
        //1st check for empty number
        if (string.IsNullOrEmpty(sapNumber))
        {
            return CoreStringResources.Validation_SAP_PayrollNo_Required;
        }

        //2nd check for too large of a number
        if(sapNumber.Length > 10)
        {
            return CoreStringResources.Validation_SAP_TooManyDigits;
        }

        //3rd check for any letters.
        if (sapNumber.Any(c => !char.IsDigit(c)))
        {
            return CoreStringResources.Validation_SAP_NonNumericDetected;
        }

        // Length is tested before content, so an 11-letter entry reports too many digits rather
        // than non-numeric. This parse is a second gate after the per-character digit test.
        if (!long.TryParse(sapNumber, out _))
        {
            return CoreStringResources.Validation_SAP_NonNumericDetected;
        }

        return null;
    }

    public string ValidateNINumber(string niNumber)
    {
        //1st check for empty number
        if (string.IsNullOrEmpty(niNumber))
        {
            return CoreStringResources.Validation_NI_Number_Required;
        }

        // Upper-casing lets lowercase letters match the regex's uppercase ranges.
        if (!Regex.Match(niNumber.ToUpper(), NIRegex).Success)
        {
            return CoreStringResources.Validation_NI_Number_Invalid;
        }

        return null;
    }


    public string ValidateMobileNumber(string mobileNumber)
    {
        if(mobileNumber != null)
        {
            // Spaces, dashes and brackets are dropped, so "07700 900-123" becomes "07700900123";
            // null skips this and fails the required check.
            mobileNumber = new string(mobileNumber.Where(c => char.IsDigit(c) || c == '+').ToArray());
        }
       

        //1st check for empty number
        if (string.IsNullOrEmpty(mobileNumber))
        {
            return CoreStringResources.Validation_Mobile_Number_Required;
        }

        //2nd check the first two digits are correct.
        //These must begin the mobile phone number 
        //otherwise its wrong.
        if (!mobileNumber.StartsWith("+44", StringComparison.OrdinalIgnoreCase) && !mobileNumber.StartsWith("07", StringComparison.OrdinalIgnoreCase))
        {
            return CoreStringResources.Validation_Mobile_Number_FirstDigitsAreWrong;
        }


        //3rd check the length of numbers - assuming any international numbers are removed.
        if(mobileNumber.StartsWith("+44", StringComparison.OrdinalIgnoreCase) && mobileNumber.Length != 13)
        {
            // Reached only for +44 numbers whose cleaned length is not 13. For example, "+44 7700
            // 900123" cleans to "+447700900123", which is 13 characters and skips this branch.
            if(mobileNumber.Length < 13)
            {
                return CoreStringResources.Validation_Mobile_Number_TooShort;
            }
            return CoreStringResources.Validation_Mobile_Number_TooLong;
        }
        else if(mobileNumber.StartsWith("07", StringComparison.OrdinalIgnoreCase) && mobileNumber.Length != 11)
        {
            // A number starting with 07 must be exactly 11 characters, such as "07700900123".
            if (mobileNumber.Length < 11)
            {
                return CoreStringResources.Validation_Mobile_Number_TooShort;
            }
            return CoreStringResources.Validation_Mobile_Number_TooLong;
        }

        // Passed every check for whichever prefix it starts with.
        return null;
    }
}
