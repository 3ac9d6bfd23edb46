/*
 * Manages the pricing lines of quotes, one per quote and estimate item. The three queries add a
 * WHERE clause on numeric ids to the base select text from zzSelectSQL, run it on the shared
 * connection, and map each row with Read. Create, update and delete events notify the owning
 * quote. Validate acts only when the item's quote is the one its group has selected. In that case
 * it refuses any change to a committed quote, and if pricing fields change it asks the user and,
 * on consent, clears the group's selection before the item is saved.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class QuoteItemController : ControllerBase<QuoteItem>
    {
        public QuoteItemController(Database db) : base(db) { }

        public List<QuoteItem> FullQuery(long itemId)
        {
            List<QuoteItem> list = new List<QuoteItem>();

            string SQL = this.zzSelectSQL("", true);
            // itemId is a long, so the concatenated text can only be digits, possibly with a
            // leading minus sign.
            SQL += " WHERE ItemId=" + itemId.ToString();

            SqlCommand cmd = new SqlCommand(SQL, mDatabase.Connection);
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    QuoteItem item = this.Read(reader);
                    list.Add(item);
                }
            }

            return list;

        }
        public List<QuoteItem> Query(long quoteId, long itemId)
        {
            List<QuoteItem> list = new List<QuoteItem>();

            string SQL = this.zzSelectSQL("", false);
            SQL += " WHERE QuoteId=" + quoteId.ToString() + " AND ItemId=" + itemId.ToString();

            SqlCommand cmd = new SqlCommand(SQL, mDatabase.Connection);
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    QuoteItem item = this.Read(reader);
                    list.Add(item);
                }
            }

            return list;

        }

        public List<QuoteItem> Query(long itemId)
        {
            List<QuoteItem> list = new List<QuoteItem>();

            string SQL = this.zzSelectSQL("", false);
            SQL += " WHERE ItemId=" + itemId.ToString();

            SqlCommand cmd = new SqlCommand(SQL, mDatabase.Connection);
            // SqlClient requires a command to carry the connection's pending local transaction
            // when one is open; otherwise ExecuteReader throws.
            cmd.Transaction = mDatabase.CurrentTransaction;
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    QuoteItem item = this.Read(reader);
                    list.Add(item);
                }
            }

            return list;

        }

        internal override void OnCreated(object sender, QuoteItem model)
        {
            base.OnCreated(sender, model);
            // The parent quote is refreshed after each item change, because its totals depend on
            // its items.
            mDatabase.Quotes.OnUpdated(this, model.QuoteId);
        }

        internal override void OnUpdated(object sender, QuoteItem model)
        {
            base.OnUpdated(sender, model);
            mDatabase.Quotes.OnUpdated(this, model.QuoteId);
        }

        internal override void OnDeleted(object sender, QuoteItem model)
        {
            base.OnDeleted(sender, model);
            mDatabase.Quotes.OnUpdated(sender, model.QuoteId);
        }

        public override void Validate(QuoteItem model, bool isNew)
        {
            try
            {
                // Do additional validation checking only if the selected quote is being changed.
                Quote quote = mDatabase.Quotes.Read(model.QuoteId);
                QuoteGroup quoteGroup = mDatabase.QuoteGroups.Read(quote.QuoteGroupId);
                if (quoteGroup.SelectedQuoteId == null || quoteGroup.SelectedQuoteId.Value != model.QuoteId)
                {
                    // NOT selected, so no further checking needed.
                    return; 
                }

                // This is reached only for the selected quote; items of unselected quotes stay
                // editable even after another quote is committed.
                if (quote.IsCommitted)
                    throw new DataValidationException("Quote item cannot be changed because the quote has already been committed.", "");

                bool changingSelectedQuote;
                if (isNew)
                    changingSelectedQuote = true;
                else
                {
                    QuoteItem existingQuoteItem = this.Read(model.QuoteItemId);
                    // Two versions count as equal when the lump-sum flag, the included flag,
                    // Units, UnitOfMeasure and the price field for the pricing mode all match.
                    // That price field is UnitPrice for unit pricing and Amount for lump sum. A
                    // lump-sum item whose UnitPrice changes while its Amount stays the same is not
                    // a change. A new item always counts as one.
                    changingSelectedQuote = !(existingQuoteItem.IsLumpSum == model.IsLumpSum
                        && existingQuoteItem.IsIncluded == model.IsIncluded
                        && ((!existingQuoteItem.IsLumpSum && existingQuoteItem.UnitPrice == model.UnitPrice)
                            || (existingQuoteItem.IsLumpSum && existingQuoteItem.Amount == model.Amount))
                        && existingQuoteItem.Units == model.Units
                        && existingQuoteItem.UnitOfMeasure == model.UnitOfMeasure); 
                }

                // Declining throws, which stops the save and leaves the group's selection as it
                // was.
                if (changingSelectedQuote)
                {
                    // If the in-save item is a selected item, then changing any value of the item will clear the selection.

                    if (OnConfirmingAction(model, "Changing any aspect of the pricing for a quote that has already been selected will result in the quote being unselected.\r\n\r\nDo you wish to proceed?") == false)
                        throw new DataValidationException("Change to item pricing was not saved.", "");

                    // The selection is cleared and saved here, inside the item's validation, so
                    // the group loses its selection even if the item save fails later.
                    quoteGroup.SelectedQuoteId = null;
                    mDatabase.QuoteGroups.Update(quoteGroup, true);
                }
            }
            catch (Exception ex)
            {
                // Validation and confirmation failures are also logged before being thrown again.
                throw Logging.LogException(ex);
            }
        }
    }
}
