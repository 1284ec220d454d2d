/*
 * Estimates how many shipping packages an indent needs, with their total volume and weight.
 * Execute copies each indent position's article id and quantity into a parameter, and
 * ExecuteCommand reads each article's collecting-package quantity, carton weight and carton volume
 * in one query. Full collecting packages are counted per position. The leftover quantities of all
 * positions are pooled and get as many extra packages as the larger of their volume or weight
 * share of the configured maximum package. Database errors surface as DataLayerException.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement;

using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

[Serializable]
public class CalculatePackagesCommand : Csla.CommandBase<CalculatePackagesCommand>
{
    private readonly CalculatePackagesCommandParameter _parameter;

    private CalculatePackagesResult _result;

    private CalculatePackagesCommand(CalculatePackagesCommandParameter parameter)
    {
        this._parameter = parameter;
    }

    /// <exception cref="DataLayerException">
    /// Thrown when the database query fails.
    /// </exception>
    protected override void DataPortal_Execute()
    {
        try
        {
            this.ExecuteCommand();
        }
        catch (SqlException exception)
        {
            throw new DataLayerException(exception.Message);
        }
    }

    private void ExecuteCommand()
    {
        this._result = new CalculatePackagesResult();

        var inQuery = new StringBuilder();
        var articleIds = new List<long>();
        // Builds one numbered parameter per position, such as @articleId0,@articleId1, so ids are
        // passed as parameters rather than written into the SQL; a repeated article gets a
        // parameter for each occurrence.
        foreach (var position in this._parameter.PositionList)
        {
            if (inQuery.Length == 0)
            {
                inQuery.Append($"@articleId{articleIds.Count}");
            }
            else
            {
                inQuery.Append($",@articleId{articleIds.Count}");
            }

            articleIds.Add(position.ArticleId);
        }

        var articleData = new Dictionary<long, SelectResult>();
        using (var cmanager = Database.GetConnectionManager())
        {
            using (var cmd = cmanager.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                // SelectResult reads the columns by position: 0 the id, 1 and 2 the collecting
                // package quantity, 3 the carton weight scaled by 1000 from the grams stored in
                // master data, and 4 carton depth times height times width.
                cmd.CommandText = $@"
SELECT 
    [Article].[ArticleId], 
    [Article].[ArticleCollectingPackagingUnitAmount],
    [Article].[ArticleCollectingPackagingUnitUnit],
    [Article].[ArticleCollectingCartonWeight] * 1000, -- in den Stammdaten in gram hinterlegt
    [Article].[ArticleCollectingCartonDepth] * [Article].[ArticleCollectingCartonHeight] * [Article].[ArticleCollectingCartonWidth]
FROM [Article]
WHERE [Article].[ArticleId] IN ({inQuery});";
                for (var i = 0; i < articleIds.Count; i++)
                {
                    cmd.Parameters.AddWithValue($"@articleId{i}", articleIds[i]);
                }

                using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Keyed by article id so each position can find its article's data; an
                        // article with no row is absent and its positions add nothing.
                        articleData.Add(dr.GetInt64(0), new SelectResult(dr));
                    }
                }
            }
        }

        long totalVolumeInCubikMillimeter = 0;
        long totalWeightOfGram = 0;
        foreach (var item in this._parameter.PositionList)
        {
            // Positions whose article was not found or whose package quantity amount is zero are
            // skipped entirely, which also keeps the divisions below from dividing by zero.
            if (articleData.ContainsKey(item.ArticleId))
            {
                var articleCollectingData = articleData[item.ArticleId];
                if (articleCollectingData.QuantityPerCollectionPackage.Amount != 0)
                {
                    // Full packages are the position quantity divided by the package quantity,
                    // cast to long; 250 pieces at 100 per package give 2 packages, each counted
                    // with its full carton volume and weight.
                    var numberOfPackages = (long)(item.Quantity / articleCollectingData.QuantityPerCollectionPackage);
                    this._result.CalculatedNumberOfPackages += numberOfPackages;
                    this._result.CalculatedTotalVolumeInCubicMilliMeter +=
                        (numberOfPackages * articleCollectingData.VolumePerCollectionPackageInCubicMilliMeter);
                    this._result.CalculatedTotalWeightInMilliGram += (numberOfPackages * articleCollectingData.WeightPerCollectionPackageInMilliGram);

                    // The remainder (50 in that example) is charged pro rata: per-piece volume and
                    // weight are the package figures divided by the package amount, so 50 pieces
                    // add half a carton's volume and weight to the pooled totals.
                    var remainingQuantity = item.Quantity - (numberOfPackages * articleCollectingData.QuantityPerCollectionPackage);
                    var volumePerPortion = (decimal)articleCollectingData.VolumePerCollectionPackageInCubicMilliMeter / articleCollectingData.QuantityPerCollectionPackage.Amount;
                    var weightPerPortion = (decimal)articleCollectingData.WeightPerCollectionPackageInMilliGram / articleCollectingData.QuantityPerCollectionPackage.Amount;

                    totalVolumeInCubikMillimeter += Convert.ToInt64(remainingQuantity.Amount * volumePerPortion);
                    totalWeightOfGram += Convert.ToInt64(remainingQuantity.Amount * weightPerPortion);
                }
            }
        }

        var settings = POSettings.GetSettingObject(false);
        var maximumPackageVolumeInCubicMeters = settings.GetSettingDecimal("DefaultValues", "MaximumPackageVolumeInCubicMeters");
        var maximumPackageWeightInkg = settings.GetSettingDecimal("DefaultValues", "MaximumPackageWeightInkg");

        // Cubic metres times 1,000,000,000 give cubic millimetres, and kilograms times 1,000,000
        // give milligrams, the same scale as the pooled remainder weight; a maximum of zero leaves
        // its share at 0.
        var maxPackageVolumeInCubicMilliMeter =
            Convert.ToInt64(Math.Round(maximumPackageVolumeInCubicMeters * 1000000000, 0));
        var maxPackageWeightInGram = Convert.ToInt64(Math.Round(maximumPackageWeightInkg * 1000000, 0));

        var volumeCalc = 0.0m;
        if (maxPackageVolumeInCubicMilliMeter != 0)
        {
            volumeCalc = totalVolumeInCubikMillimeter / (decimal)maxPackageVolumeInCubicMilliMeter;
        }

        var weightCalc = 0.0m;
        if (maxPackageWeightInGram != 0)
        {
            weightCalc = totalWeightOfGram / (decimal)maxPackageWeightInGram;
        }

        // The pooled remainders get the package count of whichever share is larger, rounded up.
        // Remainders of 0.3 m³ against a 0.5 m³ maximum give 0.6, and 8 kg against 20 kg give 0.4,
        // so one package is added; if both shares are 0, none is added.
        if (volumeCalc > weightCalc)
        {
            this._result.CalculatedNumberOfPackages += Convert.ToInt64(Math.Ceiling(volumeCalc));
        }
        else
        {
            this._result.CalculatedNumberOfPackages += Convert.ToInt64(Math.Ceiling(weightCalc));
        }

        // Pooled remainder volume and weight are added after the full-package figures, so the
        // totals cover the whole quantity.
        this._result.CalculatedTotalVolumeInCubicMilliMeter += totalVolumeInCubikMillimeter;
        this._result.CalculatedTotalWeightInMilliGram += totalWeightOfGram;
    }

    public static CalculatePackagesResult Execute(Indent indent)
    {
        // An indent without positions returns an empty result without running the command, which
        // also keeps the query from getting an empty IN list.
        if (indent.IndentPositions.Count == 0)
        {
            return new CalculatePackagesResult();
        }

        var parameter = CalculatePackagesCommandParameter.Create(indent);
        var command = new CalculatePackagesCommand(parameter);
        if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
        {
            try
            {
                command = Csla.DataPortal.Execute(command);
            }
            catch (global::Csla.DataPortalException e)
            {
                throw e.BusinessException;
            }
        }
        else
        {
            command.DataPortal_Execute();
        }

        return command._result;
    }

    /// <summary>
    /// Totals are kept as whole cubic millimetres and milligrams; the decimal properties convert
    /// them to cubic metres and kilograms on each read.
    /// </summary>
    [Serializable]
    public class CalculatePackagesResult
    {
        public long CalculatedNumberOfPackages { get; set; }

        public long CalculatedTotalVolumeInCubicMilliMeter { get; set; }

        public long CalculatedTotalWeightInMilliGram { get; set; }

        public decimal CalculatedTotalVolumeInCubicMeter
        {
            get
            {
                return ((decimal)this.CalculatedTotalVolumeInCubicMilliMeter) / 1000000000;
            }
        }

        public decimal CalculatedTotalWeightInKiloGram
        {
            get
            {
                return ((decimal)this.CalculatedTotalWeightInMilliGram) / 1000000;
            }
        }
    }

    [Serializable]
    private class CalculatePackagesCommandParameter
    {
        internal List<ArticleQuantityItem> PositionList { get; private set; }

        private CalculatePackagesCommandParameter()
        { }

        public static CalculatePackagesCommandParameter Create(Indent indent)
        {
            var retVal = new CalculatePackagesCommandParameter();
            retVal.PositionList = new List<ArticleQuantityItem>();

            foreach (var item in indent.IndentPositions)
            {
                var artQuaItem = new ArticleQuantityItem()
                {
                    ArticleId = item.ArticleId,
                    Quantity = item.Quantity
                };
                retVal.PositionList.Add(artQuaItem);
            }

            return retVal;
        }

        [Serializable]
        internal class ArticleQuantityItem
        {
            public long ArticleId { get; set; }

            public Quantity Quantity { get; set; }
        }
    }

    /// <summary>
    /// Wraps one query row: columns 1 and 2 form the package quantity via QuantitySqlConverter, and
    /// columns 3 and 4 are read with GetInt64 as milligrams and cubic millimetres.
    /// </summary>
    private class SelectResult
    {
        public SelectResult(Csla.Data.SafeDataReader dr)
        {
            this.QuantityPerCollectionPackage = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 1, 2);

            this.WeightPerCollectionPackageInMilliGram = dr.GetInt64(3);
            this.VolumePerCollectionPackageInCubicMilliMeter = dr.GetInt64(4);
        }

        internal long VolumePerCollectionPackageInCubicMilliMeter { get; private set; }

        internal long WeightPerCollectionPackageInMilliGram { get; private set; }

        internal Quantity QuantityPerCollectionPackage { get; private set; }
    }
}
