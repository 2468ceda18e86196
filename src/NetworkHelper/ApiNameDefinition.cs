/*
 * Declares request types for individual API calls. Each constructor puts its arguments into a
 * parameter dictionary under the keys the server reads and passes it to SetRequestParam.
 * GetApiName picks the endpoint, whose name ApiConnectionSync appends to the base URL. FacebookGet
 * and NewsInfoGet also override OnDone to turn the result dictionary into a typed Result.
 */
using System.Collections.Generic;
using UnityEngine;
using PEJson;

namespace NetworkHelper{
	public class HeroPowerUp:SecondCallApi{
		public HeroPowerUp (int paramType){
			var requestParam = new Dictionary<string, object>();
			requestParam.Add("paramType", paramType);
			SetRequestParam(requestParam);
		}
		public override ApiName GetApiName (){
			return ApiName.heroPowerUp;
		}
	}
	public class VehiclePowerUp:SecondCallApi{
		public VehiclePowerUp (int vehicleId , int paramType){
			var requestParam = new Dictionary<string, object>();
			requestParam.Add("vehicleId",vehicleId);
			requestParam.Add("paramType", paramType);
			SetRequestParam(requestParam);
		}
		public override ApiName GetApiName (){
			return ApiName.vehiclePowerUp;
		}
	}
	public class FacebookGet:SecondCallApi{
		public class Result : ResponseRoot.Result{
			public api_json.inheriting_data p;
			public api_json.inheriting_data f;
			public uint f_id;
		}
		public FacebookGet (string facebookId){
			var requestParam = new Dictionary<string, object>();
			requestParam.Add ("f", facebookId);
			SetRequestParam(requestParam);
		}
		public override ApiName GetApiName (){
			return ApiName.facebookGet;
		}
		/// <summary>
		/// Replaces the base result with a Result built from the dictionary that ApiOK passes after
		/// its PlayerData updates.
		/// </summary>
		public override void OnDone (Dictionary<string, object> result)
		{
			this.result = PEJson.JsonUtil.Build<FacebookGet.Result>(result);
		}
	}
	public class FacebookFeed:SecondCallApi{
		public FacebookFeed (){

			// The empty dictionary is still set, so this request carries an empty parameter set.
			var requestParam = new Dictionary<string, object>();
			SetRequestParam(requestParam);
		}
		public override ApiName GetApiName (){
			return ApiName.facebookFeed;
		}
	}
	public class FriendInvite:SecondCallApi{
		public FriendInvite (int count){
			var requestParam = new Dictionary<string, object>();
			requestParam.Add ("count", count);
			SetRequestParam(requestParam);
		}
		public override ApiName GetApiName (){
			return ApiName.friendInvite;
		}
	}
	public class Tutorial:SecondCallApi{
		public Tutorial (int t_state, Dictionary<string, object> flags){
			var requestParam = new Dictionary<string, object>();

			requestParam.Add ("t_state", t_state);
			requestParam.Add("flags", flags);

			SetRequestParam(requestParam);
		}
		public override ApiName GetApiName (){
			return ApiName.tutorial;
		}
	}

	public class NewsInfoGet :SecondCallApi{
		public class Result : ResponseRoot.Result{
			public api_json.news_data[] news;
		}
		public NewsInfoGet (){
			var requestParam = new Dictionary<string, object>();
			SetRequestParam(requestParam);
		}
		public override ApiName GetApiName (){
			return ApiName.newsInfoGet;
		}
		/// <summary>
		/// Same pattern as FacebookGet: the news array is read from the result dictionary into a
		/// typed Result.
		/// </summary>
		public override void OnDone (Dictionary<string, object> result)
		{
			this.result = PEJson.JsonUtil.Build<NewsInfoGet.Result>(result);
		}
	}
}
