namespace BrineTia.BuyOut.Core.PlugIns
{
    /// <summary>
    /// The kind of commitment written to the operations system. The values are stored in the
    /// CommitmentType column of the commitment data handed to CreateCommitments.
    /// </summary>
    public enum CommitmentTypeEnum
    {
        Subcontract = 1,
        PurchaseOrder = 2
    }

    /// <summary>
    /// Which companies a company picker lists.
    /// </summary>
    public enum CompanyQueryTypeEnum
    {
        Vendor,
        Customer
    }
}
