/*
 * Event data that carries a model and a prompt to show the user, and returns the user's answer
 * through Confirmed, which a handler sets; the model and prompt are fixed at construction.
 */
using System;
using BrineTia.BuyOut.Core.Models;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class ConfirmModelActionArgs<T> : EventArgs where T : Models.ModelBase
    {
        private T mModel;
        private string mUserPrompt;
        /// <summary>
        /// Starts false, so the action stays unconfirmed unless a handler sets it.
        /// </summary>
        private bool mConfirm = false;


        public ConfirmModelActionArgs(T model, string userPrompt)
        {
            mModel = model;
            mUserPrompt = userPrompt;
        }

        public string UserPrompt
        {
            get
            {
                return mUserPrompt;
            }
        }

        public bool Confirmed
        {
            get
            {
                return mConfirm;
            }

            set
            {
                mConfirm = value;
            }
        }

        public T Model
        {
            get
            {
                return mModel;
            }
        }
    }
}
