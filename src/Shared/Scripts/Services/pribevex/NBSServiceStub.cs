/*
 * Implements the backend client interface without any network access. Every lookup returns null or
 * false, the player id is fixed, the request routines wait one frame without touching the request,
 * and the Run methods do nothing. Any caller that reaches into OAuth gets null.
 */
using System;
using System.Collections;
using CatGame.Scripts.Logic;
using CatGame.Scripts.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Scripts.Services.pribevex.Core;
using Zenject;

namespace Shared.Scripts.Services.pribevex {

    public class NBSServiceStub : INBSService
    {

        public NBSServiceStub()
        {
        }

        public INBSOAuth OAuth
        {
            get { return null; }
        }

        public string PlayerId
        {
            get { return "0000"; }
        }

        public Uri APIPath(string service, string path)
        {
            return null;
        }

        public Uri RootAPIPath(string path)
        {
            return null;
        }

        public bool ServiceAvailable(string service)
        {
            return false;
        }

        public IEnumerator JsonRequestRoutine(JsonResponse jsonRequest)
        {
            yield return null;
        }

        public void RunJsonRequest(JsonResponse jsonRequest)
        {
        }

        /// <summary>
        /// Nothing is parsed here, so the request's response fields stay as the caller left them.
        /// </summary>
        public IEnumerator RequestRoutine<T>(T genRequest) where T : IBaseResponse, IBaseRequest
        {
            yield return null;
        }

        public void RunRequest<T>(T genRequest) where T : IBaseResponse, IBaseRequest
        {
        }

        /// <summary>
        /// Never assigned in this class, so it stays null.
        /// </summary>
        public WaitSignal Ready { get; private set; }
    }
}
