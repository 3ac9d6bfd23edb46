using System;
using System.Collections.Generic;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;

namespace BrineTia.BuyOut.Core.Tests
{
    /// <summary>
    /// A new BuyOut database on the SQL Server stand-in (server "localhost"), dropped when the test
    /// class is done. Use it with IClassFixture&lt;CoreFixture&gt;.
    /// </summary>
    public class CoreFixture : IDisposable
    {
        public const string ServerName = "localhost";

        public BuyOutApplication App { get; } = new BuyOutApplication();
        public Database Db { get; }

        public CoreFixture()
        {
            Db = new Database(App, ServerName, NewName(), true);
            Db.CreateDatabase();
        }

        public static string NewName()
        {
            return "CoreTest_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// A package in the root folder holding one estimate with one phase and the given material
        /// items (number, units, unit price).
        /// </summary>
        public List<EstimateItem> CreatePackageWithItems(out BuyOutPackage package, params (string Number, double Units, double UnitPrice)[] items)
        {
            package = new BuyOutPackage { Description = "Package " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Db.BuyOutPackages.Create(package);
            var estimate = new Estimate { BuyOutPackageId = package.BuyOutPackageId, Name = "Main estimate", JobNumber = "J-100" };
            Db.Estimates.Create(estimate);
            var phase = new EstimatePhase { EstimateId = estimate.EstimateId, PhaseCode = "03", Description = "Concrete" };
            Db.EstimatePhases.Create(phase);

            var created = new List<EstimateItem>();
            foreach (var item in items)
            {
                var estItem = new EstimateItem
                {
                    EstimateId = estimate.EstimateId, PhaseId = phase.PhaseId, ItemNumber = item.Number, Description = "Item " + item.Number,
                    ItemType = EstimateItemTypeEnum.Material, Units = item.Units, UnitOfMeasure = "EA", UnitPrice = item.UnitPrice,
                    Amount = item.Units * item.UnitPrice
                };
                Db.EstimateItems.Create(estItem);
                created.Add(estItem);
            }
            return created;
        }

        public void Dispose()
        {
            Db.CloseDatabase();
            Db.DropDatabase();
        }
    }
}
