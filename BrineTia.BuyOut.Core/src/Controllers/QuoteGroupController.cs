/*
 * Manages the quote groups of a buyout package: finders and queries built from Filter arrays on
 * package id, description and item type, save validation, a staged delete, and change
 * notifications. Validate requires a non-blank description that is unique within the package and
 * checks any tax group against the operations system. For an existing group it blocks picking a
 * different quote once the group is committed, and it blocks selecting a quote whose pricing is
 * incomplete. New groups take a default due date and tax group from their package. Deletion is
 * refused for committed groups and otherwise confirmed with a prompt that depends on the group's
 * state. Create, update and delete events are passed up to the parent buyout package.
 */
using System;
using System.Collections.Generic;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.Core.Controllers
{
	public class QuoteGroupController : ControllerBase<QuoteGroup>
	{
		public QuoteGroupController(Database db) : base(db)
		{
		}

        public QuoteGroup FullFind(long buyOutPackageId, string quoteGroupName)
        {
            // Matches on package id and the exact description. The list queries below sort by
            // Description.
            return FullFind(new Filter[] {new Filter("BuyOutPackageId", buyOutPackageId), new Filter("Description", quoteGroupName)});
        }
        public QuoteGroup Find(long buyOutPackageId, string quoteGroupName)
        {
            return Find(new Filter[] { new Filter("BuyOutPackageId", buyOutPackageId), new Filter("Description", quoteGroupName) });
        }

        public List<QuoteGroup> Query(long buyOutPackageId)
        {
            return Query(new Filter[] { new Filter("BuyOutPackageId", buyOutPackageId) }, "Description");
        }

        public List<QuoteGroup> FullQuery(long buyOutPackageId, EstimateItemTypeEnum itemType)
        {
            return FullQuery(new Filter[] { new Filter("BuyOutPackageId", buyOutPackageId), new Filter("ItemType", itemType) }, "Description");
        }
        public List<QuoteGroup> FullQuery(long buyOutPackageId)
        {
            return FullQuery(new Filter[] { new Filter("BuyOutPackageId", buyOutPackageId) }, "Description");
        }

        public List<QuoteGroup> Query(long buyOutPackageId, EstimateItemTypeEnum itemType)
        {
            return Query(new Filter[] { new Filter("BuyOutPackageId", buyOutPackageId), new Filter("ItemType", itemType) }, "Description");
        }
        public List<QuoteGroup> Query(long buyOutPackageId, EstimateItemTypeEnum itemType, bool fullRead = false)
        {
            // A two-argument call resolves to the overload above, because C# prefers the candidate
            // that needs no default arguments, so this call does not recurse.
            return Query(buyOutPackageId, itemType);
        }

        public override void Validate(QuoteGroup model, bool isNew)
		{
            // A description of only whitespace counts as blank.
            if (model.Description.Trim() == "")
                throw new DataValidationException("Quote Group must have a description", "Description");
            // When the match is the model itself, as on an update that keeps its name, the ids
            // agree and the check passes. Renaming group 7 to a name held by group 9 in the same
            // package throws.
            QuoteGroup other = Find(model.BuyOutPackageId, model.Description);
            if (other != null)
            {
                if (other.QuoteGroupId != model.QuoteGroupId)
                    throw new DataValidationException("Quote Group must have a unique description.  There is already another Quote Grup in this Buyout Package having the name specified.", "Description");
            }

            // A null tax group and an empty one both skip the lookup. Blank values are filled from
            // the package default further down, for new models only.
            if ((model.TaxGroup ?? "") != "")
            {
                if (!mDatabase.OperationsSystem.IsValidTaxGroup(model.TaxGroup))
                    throw new DataValidationException("Tax Group not found.", "Tax Group");
            }

            if (!isNew)
            {
                // The stored copy is read fresh so the incoming selection can be compared with
                // what was saved.
                QuoteGroup oldModel = this.FullRead(model.QuoteGroupId);
                // Only the Committed status blocks this; a group in Selected status may still
                // switch quotes. Clearing the selection to null also counts as a different quote
                // and is refused.
                if (oldModel.Status == QuoteGroup.QuoteGroupStatusEnum.Committed && model.SelectedQuoteId != oldModel.SelectedQuoteId)
                {
                    throw new DataValidationException("A different quote cannot be selected because the selected quote has already been committed.", "");
                }

                // This runs on every update that has a selection, even one that leaves the
                // selection unchanged.
                if (model.SelectedQuoteId != null && mDatabase.Quotes.IsQuoteComplete(model.SelectedQuoteId.Value) == false)
                {
                    throw new DataValidationException("Quote cannot be selected because it does not contain complete pricing.", "");
                }
            }

            // The package is needed both to reject an unknown BuyOutPackageId and to supply the
            // defaults below.
            BuyOutPackage buyOutPackage = mDatabase.BuyOutPackages.SafeRead(model.BuyOutPackageId);
            if (buyOutPackage == null)
            {
                throw new DataValidationException("Invalid buyout package.", "");
            }

            // Defaults apply only where the caller left a value blank, so explicit values are
            // kept. With QuoteDueDays 5 and QuoteDueTime 14:00, the due time becomes today plus
            // five days at 14:00.
            if (model.IsNew)
            {
                if (!model.DueDateTime.HasValue)
                    model.DueDateTime = DateTime.Today.AddDays(buyOutPackage.QuoteDueDays) + buyOutPackage.QuoteDueTime;
                if ((model.TaxGroup ?? "") == "")
                    model.TaxGroup = buyOutPackage.DefaultTaxGroup;
            }
		}
		public override void ValidateDeletion(QuoteGroup model)
		{
            // Committed groups are refused outright, before any confirmation prompt.
            if (model.Status == QuoteGroup.QuoteGroupStatusEnum.Committed)
                throw new DataValidationException("Quote Group cannot be deleted because a vendor has been selected and a commitment has been created.", "");
		}
        /// <summary>
        /// The checks run from most to least serious, and the first match returns the user's
        /// answer. A Selected group therefore gets the vendor message even when quotes and items
        /// also exist. Only a group with no quotes and no items falls through to the base
        /// confirmation.
        /// </summary>
        protected override bool ConfirmDeletion(QuoteGroup model)
        {
            try
            {
                if (model.Status == QuoteGroup.QuoteGroupStatusEnum.Selected)
                    return OnConfirmingAction(model, "A vendor has already been selected for this Quote Group.  If you delete this Quote Group, the vendor will unselected, all associated vendor pricing will be discarded, and the items in this Quote Group will be unassigned.\r\n\r\nDo you want to continue?");

                if (mDatabase.Quotes.Count(model.QuoteGroupId) != 0)
                    return OnConfirmingAction(model, "Vendors have been assigned to this Quote Group.  If you delete this Quote Group, all associated vendor pricing will be discarded, and the items in this Quote Group will be unassigned.\r\n\r\nDo you want to continue?");

                if (mDatabase.EstimateItems.Count(model.QuoteGroupId) != 0)
                    return OnConfirmingAction(model, "Items have been assigned to this Quote Group.  If you delete this Quote Group, items will be unassigned.\r\n\r\nDo you want to continue?");

                return base.ConfirmDeletion(model);
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the exception that Logging.LogException returns is
                // thrown.
                throw Logging.LogException(ex);
            }
        }
		/// <summary>
		/// Quotes are deleted without a prompt of their own (the group's confirmation covered them)
		/// and items are unassigned rather than deleted. The estimate items remain and only lose
		/// their group.
		/// </summary>
		protected override void DeleteChildren(QuoteGroup model)
		{
			try
			{
				List<Quote> quotes = mDatabase.Quotes.Query(model.QuoteGroupId);
				foreach (Quote quote in quotes)
					mDatabase.Quotes.Delete(quote, false);
				List<EstimateItem> items = mDatabase.EstimateItems.Query(model.QuoteGroupId);
				foreach (EstimateItem item in items)
				{
                    item.QuoteGroupId = null;
					mDatabase.EstimateItems.Update(item, true);
				}
            }
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
        }

        #region Intercept logic specific to this controller
        internal override void OnCreated(object sender, QuoteGroup model)
        {
            base.OnCreated(sender, model);
            // Bubble the new QuoteGroup created to the parent BuyOutPackage
            mDatabase.BuyOutPackages.OnUpdated(sender, model.BuyOutPackageId);
        }

        internal override void OnUpdated(object sender, QuoteGroup model)
        {
            base.OnUpdated(sender, model);
            // OldSelectedQuoteId holds the earlier selection, so both affected quotes are
            // notified. Switching from quote 12 to 15 notifies 12 and 15; clearing 12 notifies
            // only 12; an unchanged selection notifies neither.
            if (model.SelectedQuoteId != model.OldSelectedQuoteId)
            {
                if (model.OldSelectedQuoteId != null)
                    mDatabase.Quotes.OnUpdated(this, model.OldSelectedQuoteId.Value);

                if (model.SelectedQuoteId != null)
                    mDatabase.Quotes.OnUpdated(this, model.SelectedQuoteId.Value);
            }

            // Bubble the updated QuoteGroup to the parent BuyOutPackage
            mDatabase.BuyOutPackages.OnUpdated(sender, model.BuyOutPackageId);
        }

        internal override void OnDeleted(object sender, QuoteGroup model)
        {
            base.OnDeleted(sender, model);

            // Bubble the deleted QuoteGroup to the parent BuyOutPackage
            mDatabase.BuyOutPackages.OnUpdated(sender, model.BuyOutPackageId);
        }
        #endregion

    }
}
