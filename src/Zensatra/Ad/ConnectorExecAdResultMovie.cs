/*
 * Posts movie ad results to the exec_ad_result_movie endpoint, with one dictionary per result
 * under the request's "result" key.
 */
using System.Collections;
using System.Collections.Generic;

namespace Zensatra.Ad{
public class ConnectorExecAdResultMovie : Connector
{
	public IEnumerator Connect( List<AdResult.ResultMovie> results )
	{
		string url = AdConfig.AD_SERVER_URL + "/index.php/exec_ad_result_movie";

		yield return StartCoroutine( _Connect( url, dic =>
		{
			// 結果データ
			dic[ "result" ] = results.ConvertAll( r => {
				var resultDic = new Dictionary<string,object>();
				resultDic[ "result_type" ] = (int)r.resultType;
				// Here the movie id, not an ad network id, is the value converted to the ad code.
				resultDic[ "ad_code" ] = AdConfig.Id2Code( r.movieId );
				return resultDic;
			} ).ToArray();
		} ) );
	}
}

}
