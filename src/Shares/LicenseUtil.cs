/*
 * Checks a dash-separated license key against its own embedded checksum, reads hardware and OS
 * details through WMI queries, and builds a trial warning from a pipe-separated date string.
 * getTrialWarning calls ValidateLicense first and only inspects the date data when the key fails
 * that check.
 */
using System;
using System.Text;
using System.Management;
using System.IO;

namespace AlmeVo.Shares
{
    class LicenseUtil
    {
        /// <summary>
        /// Parts 0–3 plus the first two digits of part 4 must sum to the number formed by the rest
        /// of part 4 followed by the first three characters of part 5. For example,
        /// "100-200-300-400-12001-012" gives 12+100+200+300+400 = 1012 and "001"+"012" = 1012, so
        /// it is valid.
        /// </summary>
        public static Boolean ValidateLicense(String licenseKey)
        {
            Boolean validResult = false;
            String[] licenseNums = licenseKey.Split('-');
            if (licenseNums.Length != 6)
            {
                return validResult;
            }
            // Non-numeric parts, a part 4 shorter than two characters or a part 5 shorter than
            // three throw an exception here instead of returning false.
            int result = Int32.Parse(licenseNums[4].Substring(2) + licenseNums[5].Substring(0, 3));
            int chkNum = Int32.Parse(licenseNums[4].Substring(0, 2));
            for (int i = 0; i < licenseNums.Length - 2; i++)
                chkNum = chkNum + Int32.Parse(licenseNums[i]);
            if (chkNum == result)
                validResult = true;

            return validResult;
        }

        public static string GetComputerSerialNumber()
        {
            string computerSerialNumber = "";
           ManagementObjectSearcher searcher =
                new ManagementObjectSearcher("SELECT * FROM Win32_bios");
            ManagementObjectCollection coll = searcher.Get();
            // If WMI returns several BIOS objects, the last one's serial wins.
            foreach (ManagementObject ob in coll)
            {
                computerSerialNumber = Convert.ToString(ob["SerialNumber"]);
            }
            // Convert.ToString turns a null property into an empty string, so both cases fall back
            // to the fixed marker.
            if (string.IsNullOrEmpty(computerSerialNumber))
                computerSerialNumber = "NoSerialNumber";
            return computerSerialNumber;
        }

        public static string GetComptuerInfo()
        {
            // Each line is prefixed with "<br>", so the result is meant to be shown as HTML.
            StringBuilder sbInfo = new StringBuilder();
            ManagementObjectSearcher searcher =
                new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            ManagementObjectCollection coll = searcher.Get();
            ManagementObject mo;
            foreach (ManagementObject ob in coll)
            {
                mo = ((ManagementObject)ob);
                sbInfo.Append("<br>").Append("Name : " + mo["name"].ToString());
                sbInfo.Append("<br>").Append("Version : " + mo["version"].ToString());
                sbInfo.Append("<br>").Append("Manufacturer : " + mo["Manufacturer"].ToString());
                sbInfo.Append("<br>").Append("Computer Name : " + mo["csname"].ToString());
                sbInfo.Append("<br>").Append("Windows Directory : " + mo["WindowsDirectory"].ToString());
            }
            
             searcher =
                new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
            coll = searcher.Get();
            foreach (ManagementObject ob in coll)
            {
                mo = ((ManagementObject)ob);
                sbInfo.Append("<br>").Append("Manufacturer : " + mo["manufacturer"].ToString());
                sbInfo.Append("<br>").Append("Model : " + mo["model"].ToString());
                sbInfo.Append("<br>").Append(mo["systemtype"].ToString());
                sbInfo.Append("<br>").Append("Total Physical Memory : " + mo["totalphysicalmemory"].ToString());

            }
                        searcher =
                new ManagementObjectSearcher("SELECT * FROM Win32_bios");
            coll = searcher.Get();
            foreach (ManagementObject ob in coll)
            {
                mo = ((ManagementObject)ob);
                foreach (PropertyData pd in mo.Properties)
                {
                    // Appends every BIOS property, not a chosen subset; a null value appends
                    // nothing after " = ".
                    sbInfo.Append("<br>BIOS: ").Append(pd.Name).Append(" = ").Append(pd.Value);
                }

            }
                        
            return sbInfo.ToString();
        }

        public static string getTrialWarning(string productCode, string dataDateStr) 
        {
            string warning = "";
            // A valid key or the exact string "||" means there is nothing to warn about, and an
            // empty string is returned.
            if (!ValidateLicense(productCode) && dataDateStr != "||")
            {
                // Field 1 holds the expiry as a FILETIME number and field 2 a flag; field 0 is not
                // read.
                string[] dataDate = dataDateStr.Split('|');
                if (dataDate.Length > 2)
                {
                    try
                    {
                        // With flag "0" and the current time before the expiry, the upcoming
                        // expiry date is reported; any other flag skips this branch.
                        if (!((dataDate[2] == "0") ? (DateTime.Now.ToFileTime() >= long.Parse(dataDate[1])) : true))
                        {
                            warning = "This proudct will expire on " + DateTime.FromFileTime(long.Parse(dataDate[1])).ToShortDateString();

                        }
                        else if (DateTime.Now.ToFileTime() < long.Parse(dataDate[1]))
                        {

                            warning = "This proudct already expired on " + DateTime.Now.AddDays(-30).ToShortDateString();
                        }
                        else
                        {
                            // Reached when the current time is at or past the stored expiry.
                            warning = "This proudct already expired on " + DateTime.FromFileTime(long.Parse(dataDate[1])).ToShortDateString();
                        }
                    }
                    catch (Exception ex)
                    {
                        warning = "Exception from license date: " + ex.Message;
                    }
                }
                else
                {
                    warning = "Your license data may be corrupted.";
                }
            }
            return warning;
        }

    }
}
