using System.Threading.Tasks;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using Newtonsoft.Json;
using Common.Logging;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	internal class SuperFundNameClass
	{
		[Cache]
		[ValidateParameters]
		public async Task<object> SuperFundName(string ticker)
		{
			// A single ticker argument, sent under the key "ticker".
			var factName = "SuperFundName";
			var urlFragment = "SuperFundName";
			var factVariables = new FactVariables(factName);
			factVariables.Add(nameof(ticker), ticker);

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
