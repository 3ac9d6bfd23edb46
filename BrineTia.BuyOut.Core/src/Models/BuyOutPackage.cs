/*
 * Holds the editable settings of one buyout package: its description, pricing date, site address,
 * quote due offset, rounding flags, default tax group, and optional company and contact links for
 * the sender, client, architect and engineer, each with its own address type. A nullable id set to
 * null means no link has been chosen. OnEstimatesChanged lets callers fire EstimatesChanged
 * through the base class's zzRaiseEvent, and Clone returns a typed copy through the base class's
 * generic Clone.
 */
using System;

namespace BrineTia.BuyOut.Core.Models {
   public class BuyOutPackage : ModelBase {
      /// <summary>
      /// Gives FolderId and Description name constants taken from Schema.Secured.BuyOutPackage, so
      /// other code refers to these two fields by one shared name.
      /// </summary>
      public static class Fields {
         public const string FolderId = Schema.Secured.BuyOutPackage.FolderId;
         public const string Description = Schema.Secured.BuyOutPackage.Description;
      }

      public long BuyOutPackageId { get; set; } = 0;

      public string Description { get; set; } = "";

      /// <summary>
      /// Defaults to the date of the moment the instance is created, with a time of midnight;
      /// because it is nullable, callers can clear it.
      /// </summary>
      public DateTime? PricingEffectiveDate { get; set; } = DateTime.Today;

      public string SiteAddressLine1 { get; set; } = "";
      public string SiteAddressLine2 { get; set; } = "";
      public string SiteAddressLine3 { get; set; } = "";
      public string SiteAddressLine4 { get; set; } = "";
      public string SiteAddressCity { get; set; } = "";
      public string SiteAddressState { get; set; } = "";
      public string SiteAddressPostalCode { get; set; } = "";
      public string SiteAddressCountry { get; set; } = "";

      /// <summary>
      /// Defaults to 0 days, and QuoteDueTime defaults to a zero-length TimeSpan, so a new package
      /// has no due offset.
      /// </summary>
      public short QuoteDueDays { get; set; } = 0;
      
      public TimeSpan QuoteDueTime {
         get => m_QuoteDueTime;
         set => m_QuoteDueTime = value;
      }
      private TimeSpan m_QuoteDueTime = new TimeSpan();

      public bool RoundEstimateQuantities { get; set; } = false;
      public bool RoundBuyOutQuantities { get; set; } = false;

      public string DefaultTaxGroup { get; set; } = "";


      public long? FromCompanyId {
         get => m_FromCompanyId;
         set => m_FromCompanyId = value;
      }
      private long? m_FromCompanyId = null;

      /// <summary>
      /// Each party's address type starts as StreetAddress even while the matching company id is
      /// still null.
      /// </summary>
      public CompanyAddressTypeEnum FromAddressType {
         get;
         set;
      } = CompanyAddressTypeEnum.StreetAddress;
   
      public long? FromContactId {
         get => m_FromContactId;
         set => m_FromContactId = value;
      }
      private long? m_FromContactId = null;

      public long? ClientCompanyId {
         get => m_ClientCompanyId;
         set => m_ClientCompanyId = value;
      }
      private long? m_ClientCompanyId = null;

      public CompanyAddressTypeEnum ClientAddressType {
         get;
         set;
      } = CompanyAddressTypeEnum.StreetAddress;

      public long? ClientContactId {
         get => m_ClientContactId;
         set => m_ClientContactId = value;
      }
      private long? m_ClientContactId = null;

      public long? ArchitectCompanyId {
         get => m_ArchitectCompanyId;
         set => m_ArchitectCompanyId = value;
      }
      private long? m_ArchitectCompanyId = null;

      public CompanyAddressTypeEnum ArchitectAddressType {
         get;
         set;
      } = CompanyAddressTypeEnum.StreetAddress;

      public long? ArchitectContactId {
         get => m_ArchitectContactId;
         set => m_ArchitectContactId = value;
      }
      private long? m_ArchitectContactId = null;

      public long? EngineerCompanyId {
         get => m_EngineerCompanyId;
         set => m_EngineerCompanyId = value;
      }
      private long? m_EngineerCompanyId = null;

      public CompanyAddressTypeEnum EngineerAddressType {
         get;
         set;
      } = CompanyAddressTypeEnum.StreetAddress;

      public long? EngineerContactId {
         get => m_EngineerContactId;
         set => m_EngineerContactId = value;
      }
      private long? m_EngineerContactId = null;

      public bool MultiCurrencyEnabled {
         get;
         set;
      } = false;

      /// <summary>
      /// Nothing in this class ties BaseCurrencyId to MultiCurrencyEnabled, so either can be set
      /// without the other.
      /// </summary>
      public long? BaseCurrencyId {
         get => m_BaseCurrencyId;
         set => m_BaseCurrencyId = value;
      }
      private long? m_BaseCurrencyId = null;

      /// <summary>
      /// Unlike BuyOutPackageFolder.ParentFolderId, this setter stores 0 as given rather than
      /// turning it into null.
      /// </summary>
      public long? FolderId {
         get => m_FolderId;
         set => m_FolderId = value;
      }
      private long? m_FolderId = null;

      public string Notes {
         get;
         set;
      } = "";

      /// <summary>
      /// Setting properties on this model does not raise this event; it fires only when
      /// OnEstimatesChanged is called.
      /// </summary>
      public event EventHandler EstimatesChanged;

      public void OnEstimatesChanged() {
         zzRaiseEvent( this, EstimatesChanged );
      }

      /// <summary>
      /// Passes BuyOutPackage as the type argument, so callers get a typed copy without a cast.
      /// </summary>
      public BuyOutPackage Clone() {
         return base.Clone<BuyOutPackage>();
      }

   }  /* BuyOutPackage */

}
