/*
 * Collects how a buyout package is to be sent. For print or fax it holds a PrintDocument; for
 * email it holds the sender, cc and bcc lists, attachment file names, an Excel option and a map of
 * quotes keyed by a long. Validate checks only the email fields. It throws DataValidationException
 * naming the first property that fails, and it performs no checks on the print or fax path.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

using BrineTia.Common;
using BrineTia.BuyOut.Core.Controllers;

using static BrineTia.BuyOut.Core.Controllers.DataValidationException;

namespace BrineTia.BuyOut.Core.Models {
   public class SendOptionsModel {
      public SendMethodEnum Method { get; set; } = SendMethodEnum.SendViaEmail;

      // only valid if Method == SendMethodEnum.SendViaPrintOrFax
      public PrintDocument Document { get; set; } = null;

      // only valid if Method == SendMethodEnum.SendViaEmail
      public string FromAddress { get; set; } = "";

      // only valid if Method == SendMethodEnum.SendViaEmail
      public List<string> Attachments {
         // The list is created on first read, so this property never returns null. It has no
         // setter, so callers change it through the list itself or through AddAttachment and
         // RemoveAttachment.
         get {
            if ( mAttachments == null )
               mAttachments = new List<string>();
            return mAttachments;
         }
      }
      private List<string> mAttachments;

      // only valid if Method == SendMethodEnum.SendViaEmail
      public void AddAttachment( string fileName ) {
         // Names are compared ignoring case under the current culture, so adding "Quote.PDF" when
         // "quote.pdf" is already listed does nothing.
         foreach ( string attachment in Attachments )
            if ( attachment.Equals( fileName, StringComparison.CurrentCultureIgnoreCase ) )
               return;

         Attachments.Add( fileName );
      }

      // only valid if Method == SendMethodEnum.SendViaEmail
      public void RemoveAttachment( string fileName ) {
         // Removes only the first name that matches without regard to case, and leaves the list
         // unchanged when no name matches. Duplicates can exist only if the list was edited
         // directly, because AddAttachment skips them.
         int i = 0;
         while ( i < Attachments.Count ) {
            if ( Attachments[ i ].Equals( fileName, StringComparison.CurrentCultureIgnoreCase ) ) {
               Attachments.RemoveAt( i );
               return;
            }
            i++;
         }
      }

      // only valid if Method == SendMethodEnum.SendViaEmail
      public string CcAddress { get; set; } = "";

      // only valid if Method == SendMethodEnum.SendViaEmail
      public string BccAddress { get; set; } = "";

      // only valid if Method == SendMethodEnum.SendViaEmail
      public bool SendAsExcelFile { get; set; } = false;

      // only valid if Method == SendMethodEnum.SendViaEmail
      public Dictionary<long, Quote> Quotes { get; set; } = null;

      public void Validate() {
         if ( Method == SendMethodEnum.SendViaPrintOrFax ) {
            // no validation
         } else {
            // The blank check runs first, so a missing address gets the "required" message rather
            // than the "not valid" message.
            if ( Utility.IsBlank( FromAddress ) )
               throw new DataValidationException( "From email address is required.", nameof( FromAddress ) );

            if ( !BrineTia.Common.Email.IsValidEmail( FromAddress ) )
               throw new DataValidationException( "From email address it not valid.", nameof( FromAddress ) );
         
            // Cc is optional. Only an exactly empty string skips the list check, so a value made
            // only of spaces is still passed to IsValidEmailList.
            if ( CcAddress != "" ) {
               if ( !BrineTia.Common.Email.IsValidEmailList( CcAddress ) )
               throw new DataValidationException( "Cc email list contains an invalid email address.", nameof( CcAddress ) );
            }
         
            // Bcc follows the same rule as Cc. It is checked after Cc, so when both lists are bad
            // the Cc error is the one reported.
            if ( BccAddress != "" ) {
               if ( !BrineTia.Common.Email.IsValidEmailList( BccAddress ) )
                  throw new DataValidationException( "Bcc email list contains an invalid email address.", nameof( BccAddress ) );
            }
         }  /* if em else */
      }  /* Validate() */

   }  /* SendOptionsModel */
}
