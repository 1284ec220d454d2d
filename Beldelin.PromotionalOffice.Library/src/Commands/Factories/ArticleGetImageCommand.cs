/*
 * Fetches an article's image as bytes, using one of two sources. A picture from the file store
 * comes first. If there is none, the article's import details lead to an external system source.
 * That source's data adapter turns the extern id into an article number and then into a picture
 * URL, which is downloaded with a 5-second timeout. Every failure on the external path leaves the
 * result null instead of throwing. `Execute` runs the command through the CSLA data portal when
 * called on the client, and directly otherwise.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Library.Import;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;
using System;
using System.Linq;
using System.Net;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
	[Serializable]
	public class ArticleGetImageCommand : POCommandBase<ArticleGetImageCommand>
	{
		#region business methods

		private readonly PrimaryReferenceType _primaryReferenceType;
		private readonly long _articleId;
		/// <summary>
		/// Width and height only reach the external picture URL. A file store picture is returned
		/// as stored.
		/// </summary>
		private readonly int? _width;
		private readonly int? _height;
		private byte[] _result;
		private ArticleGetImageCommand(PrimaryReferenceType primaryReferenceType, long articleId, int? width, int? height)
		{
			_primaryReferenceType = primaryReferenceType;
			_articleId = articleId;
			_width = width;
			_height = height;
		}

		protected override void DataPortal_Execute()
		{
			var fileStoreModule = POServiceProvider.GetService<IFileStoreModule>();

			// Only the first picture in the list is used. Once it is found, the import source is
			// never consulted.
			var pic = fileStoreModule.GetPictureList(_primaryReferenceType, _articleId).FirstOrDefault();
			if (pic != null)
			{
				var fileinfo = fileStoreModule.GetFileContent(pic);
				_result = fileinfo;
				return;
			}

			GetImageFromImportSource();
		}

		private void GetImageFromImportSource()
		{
			ArticleImportDetails details = Article.GetImportSource(_articleId);
			if (details != null)
			{
				IImportSource importSource = new ImportSourceProvider()
					.GetImportSource(details.ImportSource);
				// Only system sources other than "NotImported" are queried. Any other case leaves
				// `_result` null.
				if (importSource.Name != "NotImported" &&
				    importSource.IsSystemSource)
				{
					try
					{
						byte[] results = GetImageForExternalImportSource(importSource, details.ImportSource.ExternId, _width, _height);
						// A null or empty download keeps `_result` null, so callers see no image
						// rather than an empty array.
						if (results != null && results.Length > 0)
						{
							_result = results;
						}
					}
					catch (WebException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the adapter is missing (signalled by the InvalidOperationException
		/// below) or the extern id maps to no article number.
		/// </summary>
		private static byte[] GetImageForExternalImportSource(IImportSource importSource, string importId,
			int? width, int? height)
		{
			try
			{
				string promotionalContentArticleNumber =
					GetExternalImportSourceArticleNumber(importSource, importId);
				if (string.IsNullOrEmpty(promotionalContentArticleNumber)) return null;
				return GetImageForExternalImportSource(promotionalContentArticleNumber, importSource, width, height);
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		private static byte[] GetImageForExternalImportSource(string promotionalContentArticleNumber,
			IImportSource importSource,
			int? width, int? height)
		{
			var articleImporterDataAdapter = POServiceProvider.GetService<IArticleImporterDataAdapter>(importSource.Name);
			Uri url = articleImporterDataAdapter.GetPictureUrl(promotionalContentArticleNumber, width, height);
			return DownloadData(url);
		}

		private static byte[] DownloadData(Uri url)
		{
			// 5000 is the request timeout in milliseconds, applied by `ExtendedWebClient` to each
			// request.
			using (var webClient = new ExtendedWebClient(5000))
			{
				try
				{
					return webClient.DownloadData(url);
				}
				catch (Exception)
				{
					// Any download failure, including a timeout, becomes null, so a missing
					// external image never breaks the caller.
					return null;
				}
			}
		}

		private static string GetExternalImportSourceArticleNumber(IImportSource importSource, string importId)
		{
			var articleImporterDataAdapter = POServiceProvider.GetService<IArticleImporterDataAdapter>(importSource.Name);
			if (articleImporterDataAdapter == null)
			{
				throw new InvalidOperationException(string.Format("ArticleImporterDataAdapter {0} not available", importSource.Name));
			}
			return articleImporterDataAdapter.GetArticleByExternalId(importId);
		}

		#endregion

		#region factory method

		public static byte[] Execute(PrimaryReferenceType primaryReferenceType, long primaryId,
			int? width = null, int? height = null)
		{
			var cmd = new ArticleGetImageCommand(primaryReferenceType, primaryId, width, height);
			// On the client, the command is serialized to the data portal and the returned copy
			// holds `_result`. On the server, it runs in place. A `DataPortalException` is
			// unwrapped so callers get the original business exception.
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					cmd = DataPortal.Execute(cmd);
				}
				catch (DataPortalException ex)
				{
					throw ex.BusinessException;
				}
			}
			else
			{
				cmd.DataPortal_Execute();
			}
			return cmd._result;
		}


		/// <summary>
		/// Asynchronous variant that always asks for the image at its default size. The bytes
		/// arrive through `Result` on the callback's command object.
		/// </summary>
		public static void Execute(PrimaryReferenceType primaryReferenceType, long primaryId,  EventHandler<Csla.DataPortalResult<ArticleGetImageCommand>> executeCallback)
		{
			var cmd = new ArticleGetImageCommand(primaryReferenceType, primaryId, null, null);
			try
			{
				DataPortal.BeginExecute(cmd, executeCallback);
			}
			catch (DataPortalException ex)
			{
				throw ex.BusinessException;
			}
		}

		#endregion

		public byte[] Result => _result;

    }
}
