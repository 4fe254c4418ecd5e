/*
 * Derives an owner name from message metadata. For non-mail items, getOwnerName takes the sender
 * from a "from" value: it keeps the part before "||", and when that part has a "CN=" entry, takes
 * the text after the last "CN=" up to the next '/'. For mail items, the owner is read from link
 * strings in fixed formats, tried in order, and the first match wins. The email helpers split
 * ';'-separated lists, run each entry through getOwnerName while keeping its case, and join the
 * results back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevel.Utils
{
    public class OwnerFieldPopulation
    {
        public static String getOwnerField(String fromField, String lnks,String filePath, bool getMailOwner)
        {
            String owner = String.Empty;

            //If email not true - get people owner - provide fromOwnerField as it is
            if (!getMailOwner)
            {
                owner = getOwnerName(fromField);
            }
            else
            {
                // Tries, in order: lnks as "\MB\name|...", then lnks as a "`cmail" or "~vmail"
                // string, then filePath in that second form, then lnks as "\MailBox\nameCVX12...".
                // Each failed try resets owner to empty.
                if (!String.IsNullOrEmpty(lnks) && ((isExchLnksAndGet(lnks, out owner) == true) || (isLNAndGet(lnks, out owner) == true)))
                {
                }
                else if (!String.IsNullOrEmpty(filePath) && (isLNAndGet(filePath, out owner) == true))
                { 
                }
                else if ((String.IsNullOrEmpty(owner) == true) && (isExchLnksFromBrowseAndGet(lnks,out owner) == true))
                { }
            }
            if (String.IsNullOrEmpty(owner))
            {
                return String.Empty;
            }
            // The owner is lower-cased whichever branch found it.
            return (owner.ToLower());
        }

        private static bool isExchLnksAndGet(String lnks, out String ownerName)
        {
            bool fExchangeBackup = false;
            ownerName = String.Empty;
            if (!String.IsNullOrEmpty(lnks) && (lnks.StartsWith(@"\MB\") == true) && (lnks.Contains('|')))
            {
                fExchangeBackup = true;
                lnks = lnks.Split('|')[0];
                ownerName = lnks.Replace(@"\MB\", "");
            }
            return fExchangeBackup;
        }

        private static bool isExchLnksFromBrowseAndGet(String lnks, out String ownerName)
        {
            bool fExchangeBackup = false;
            ownerName = String.Empty;
            if (!String.IsNullOrEmpty(lnks) && (lnks.StartsWith(@"\MailBox\") == true) && (lnks.Contains("CVX12")))
            {
                fExchangeBackup = true;
                lnks = lnks.Split(new String[] { "CVX12" }, StringSplitOptions.RemoveEmptyEntries)[0];                
                ownerName = lnks.Replace(@"\MailBox\", "");
            }
            return fExchangeBackup;
        }

        private static bool isLNAndGet(String filePath, out String ownerName)
        {
            bool fLNExchangeBackup = false;
            ownerName = String.Empty;
            if (!String.IsNullOrEmpty(filePath))
            {
                if ((filePath.StartsWith("`cmail") == true) || (filePath.StartsWith("~vmail") == true))
                {
                    // Needs at least three non-empty segments between "~S" markers and takes the
                    // third, so "~vmail~Sx~Suser1~Sy" gives "user1".
                    if ((filePath.Contains("~S") == true) && (filePath.Split(new String[] { "~S" }, StringSplitOptions.RemoveEmptyEntries).Count() > 2))
                    {
                        fLNExchangeBackup = true;
                        ownerName = filePath.Split(new String[] { "~S" }, StringSplitOptions.RemoveEmptyEntries)[2];
                    }
                }
            }
            return fLNExchangeBackup;
        }

        public static string getOwnerName(string input)
        {
            return getOwnerName(input, false);
        }

        public static string getOwnerName(string input, bool dontConvertToLower)
        {
            string ownername = input;
            string cnStr = "CN=";
            // A null or empty input returns empty; a whitespace-only input skips parsing and is
            // returned as it is.
            if (!String.IsNullOrEmpty(ownername) && ownername.Trim().Length > 0)
            {

                ownername = input.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[0]; //use only the sender not the receivers
                if (String.IsNullOrEmpty(ownername) || (ownername.Trim().Length == 0) || (ownername.Contains(cnStr)))
                {
                    // For a value like "CN=John/O=Org", the segment after the last "CN=" is taken
                    // up to the next '/', giving "John": from the sender, or from the whole input
                    // when the sender part is blank.
                    string cnSource = ownername.Contains(cnStr) ? ownername : input;
                    int index = cnSource.LastIndexOf(cnStr, StringComparison.InvariantCultureIgnoreCase);
                    // Requires at least one character after "CN=" before taking the substring.
                    if ((index > -1) && index < (cnSource.Length - 3))
                    {
                        ownername = cnSource.Substring(index + 3).Split(new[] { @"/" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                }
            }
            if (!String.IsNullOrEmpty(ownername))
            {
                if(!dontConvertToLower)
                { 
                    return ownername.ToLower();
                }
                return ownername;
            }
            else { 
                return String.Empty;
            }
        }

        public static string getValueForEmailField(string emailFieldVal, string emailSmtpFieldVal)
        {
            //input may be samName or upnname
            string emailStr = String.Empty;
            // Falls back to the SMTP value only when the first value is null or empty, and the
            // result keeps its case.
            if (String.IsNullOrEmpty(emailFieldVal))
            {
                emailStr = getEmailFieldValue(emailSmtpFieldVal, true);
            }
            else
            {
                emailStr = getEmailFieldValue(emailFieldVal, true);
            }
            return emailStr;
        }

        public static string getEmailFieldValue(string emailFieldVal, bool dontConvertToLower)
        {
            String emailId = String.Empty;
            String emailIDDelim = ";";
            if (!String.IsNullOrEmpty(emailFieldVal) && (emailFieldVal.Trim().Length > 0))
            {
                String[] emailIdStrArr = emailFieldVal.Trim().Split(emailIDDelim.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                List<String> emailList = new List<string>();
                foreach (String emailIDStr in emailIdStrArr)
                {
                    if (String.Equals(emailIDStr, "."))
                    {
                        continue;
                    }
                    String retEmailID = getOwnerName(emailIDStr, dontConvertToLower) ?? String.Empty;
                    if (retEmailID.Trim().Length > 0)
                    {
                        emailList.Add(retEmailID);
                    }
                }
                // If no entry survives, the result is an empty string.
                if (emailList.Count > 0)
                {
                    emailId = String.Join(emailIDDelim, emailList.ToArray());
                }
            }
            return emailId;
        }
    }
}
