/*
 * Defines the shape shared by API responses: metadata, a message list and a data section that can
 * carry user, version and plan replies, plus two numbered account states.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Utilizr.Rest;
using Utilizr.Info;
using CyleRia.Api.Requests;


namespace CyleRia.Api
{
    public interface IBaseResponse
    {
        Meta meta { get; set; }
        List<Message> messages { get; set; }
        IData idata { get; }
    }

    public enum AccountStatus
    {
        active = 1,
        pendingSetup = 2,
    }

    public interface IData
    {
        GetUserResponse user { get; set; }
        GetVersionResponse versions { get; set; }
        GetPlanResponse plan { get; set; }
    }
}
