/*
 * Checks the chat site's license. The license string is read from the config file and decrypted
 * with strLib, then split on '|' into three parts: site domain, issue time and license type. These
 * are tested in turn for an Invalid type, a domain that differs from the configured siteName, and
 * a Temp license whose trial has run out. The first failed test picks the returned message, and
 * only "OK" means the license passed. An expired Temp license is also overwritten in the config
 * file with an encrypted Invalid record.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace galtaVan
{
    /// <summary>
    /// Chat Registration class
    /// </summary>
    public class chatReg
    {
        protected string siteDomain;
        protected string timeIssued;
        protected string licType;
        protected ulong twoMonths;
        protected xmlLib xlib = new xmlLib();
        protected strLib strlib = new strLib();
        
	    public chatReg(){}
        
        //Validating the license
        public string  licenseOk(string configFile)
        {
            string siteLicId = xlib.getConfigValue("license", configFile); 
            siteLicId = siteLicId.Replace("&gt", ">");
            siteLicId = siteLicId.Replace("&lt", "<");
            string siteName = xlib.getConfigValue("siteName", configFile); 
            string plainText = strlib.strDec(siteLicId);

            //If there is something wrong with the input strings, the strDec will return error.
            if (plainText == "error")
            {
                return "License Invalid(301)";
            }
          
 
            string[] strPieces = null;
            // Split keeps at most five pieces, so a plaintext such as "host|time|Temp" gives three
            // pieces and passes, while "a|b|c|d" gives four and is rejected with 302.
            strPieces = strlib.strSplit(plainText,5);

              
            if (strPieces.Length != 3)
            {
                return "License Invalid(302)";
            }



            siteDomain = strPieces[0];
            timeIssued = strPieces[1];
            licType = strPieces[2];

            
            if (licType == "Invalid")
            {
                return "License expired or Invalid. ";
            }

            if (siteDomain != siteName)
            {
                return "Different Site Names. The license was issued for a diffent site(Check the admin configuration)";
            }

            if (licType == "Temp")
            {
                // The issue time is parsed with the current culture, and a value it cannot parse
                // throws FormatException instead of returning a message.
                DateTime licDT = Convert.ToDateTime(timeIssued);

                DateTime dtNow = DateTime.Now;
                TimeSpan twodays = new TimeSpan(61, 0, 0, 0);
                licDT = licDT.Add(twodays); //Add the 61 day trial period to the issue time

                if (licDT < dtNow)
                {
                    // The replacement record keeps the three-piece layout with the type Invalid,
                    // so once it is encrypted and saved, later calls stop at the Invalid check
                    // before the domain is compared.
                    string invLicense = "void|12/31/2000 1:20:01 PM|Invalid";
                    invLicense = strlib.strEnc(invLicense);
                    xlib.updateConfigValue("license", invLicense, configFile);
                    return "License Expired. ";
                }
            }

            return "OK";
        }

    }


}
