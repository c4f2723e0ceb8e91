using System;
using System.Threading.Tasks;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using Newtonsoft.Json;
using Common.Logging;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	internal class SuperFundAvgSellPriceClass
	{
		[Cache]
		[ValidateParameters]
		public async Task<object> SuperFundAvgSellPrice(string currency, string fromQuarterEnd, string toQuarterEnd)
		{
			// Same arguments as SuperFundAvgBuyPrice, with a different fact name and endpoint.
			var factName = "SuperFundAvgSellPrice";
			var urlFragment = "SuperFundAvgSellPrice";
			var factVariables = new FactVariables(factName);
			factVariables.Add(nameof(currency), currency);
			factVariables.Add(nameof(fromQuarterEnd), fromQuarterEnd);
			factVariables.Add(nameof(toQuarterEnd), toQuarterEnd);

			var output = FactHelper.CheckAndFormatForExcel(
				await FactHelper.GetData(
					FactUdf.BatchRunner.GetActionBlock(FactHelper.GetData,
						urlFragment,
						factVariables)
				)
			);
			return output;
		}
	}
}
