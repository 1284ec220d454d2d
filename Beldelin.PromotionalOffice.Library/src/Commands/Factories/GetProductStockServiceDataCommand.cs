/*
 * Fetches live stock data for an article from an external product stock service.
 * DataPortal_Execute looks up the article's import source. Only for the system sources named
 * PromotionalContent or PromotionalWebshop does it download JSON from the configured service URL
 * and deserialize it into a ProductStockServiceResult. Execute returns that result, or null when
 * the article has no import source, the source is not a system source or has another name, or the
 * request fails with a WebException.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.Factories;

using System;
using Csla;
using Newtonsoft.Json;
using Beldelin.PromotionalOffice.Library.Import;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Net = System.Net;

[Serializable]
public class GetProductStockServiceDataCommand : POCommandBase<GetProductStockServiceDataCommand>
{
    private readonly long _articleId;

    private ProductStockServiceResult _result;

    private GetProductStockServiceDataCommand(long articleId)
    {
        this._articleId = articleId;
    }


    protected override void DataPortal_Execute()
    {
        var source = Article.GetImportSource(this._articleId);

        if (source != null)
        {
            var importSource = new ImportSourceProvider().GetImportSource(source.ImportSource);
            if (!importSource.IsSystemSource)
            {
                return;
            }

            if (importSource.Name == "PromotionalContent" || importSource.Name == "PromotionalWebshop")
            {
                try
                {
                    // The request URL is the configured base address followed directly by the
                    // source's ExternId and a slash.
                    var requestUrl = $"{Properties.Settings.Default.ProductStockServiceUrl}{source.ImportSource.ExternId}/";
                    var webclient = new Net::WebClient();
                    var webResult = webclient.DownloadString(requestUrl);

                    var result = JsonConvert.DeserializeObject<ProductStockServiceResult>(webResult);
                    this._result = result;
                }
                catch (Net::WebException)
                {

                }
            }
        }
    }

    public static ProductStockServiceResult Execute(long primaryId)
    {
        GetProductStockServiceDataCommand command = new GetProductStockServiceDataCommand(primaryId);
        if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
        {
            try
            {
                command = Csla.DataPortal.Execute<GetProductStockServiceDataCommand>(command);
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
}

/// <summary>
/// Plain data shape that Json.NET fills by matching property names against the service's JSON,
/// creating the instance through the public parameterless constructor.
/// </summary>
[Serializable]
public class ProductStockServiceResult
{
    public ProductStockServiceResult()
    {
    }

    public string Supplier { get; set; }

    public string ProductNumber { get; set; }

    public long OnStock { get; set; }

    public DateTime LastUpdate { get; set; }
}
