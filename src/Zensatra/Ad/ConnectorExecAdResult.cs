/*
 * Posts ad results to the server's exec_ad_result endpoint. Each result becomes a dictionary
 * holding its integer result type and the code that AdConfig.Id2Code gives for its network id, and
 * these go under the request's "result" key.
 */
using System.Collections;
using System.Collections.Generic;

namespace Zensatra.Ad{
public class ConnectorExecAdResult : Connector
{
	public IEnumerator Connect( List<AdResult.Result> results )
	{
		string url = AdConfig.AD_SERVER_URL + "/index.php/exec_ad_result";

		yield return StartCoroutine( _Connect( url, dic =>
		{
			// 結果データ
			dic[ "result" ] = results.ConvertAll( r => {
				var resultDic = new Dictionary<string,object>();
				resultDic[ "result_type" ] = (int)r.resultType;
				resultDic[ "ad_code" ] = AdConfig.Id2Code( r.adNetworkId );
				return resultDic;
			}).ToArray();
		} ) );
	}
}

}
