/*
 * Event data offering a model about to be deleted to handlers, who can set Cancel to true to ask
 * that the deletion not go ahead; Cancel starts false.
 */
using System;


namespace BrineTia.BuyOut.Core.Controllers
{
    public class DeleteEntityEventArgs<T> : EventArgs where T : Models.ModelBase
    {
        private T mModel;
        private bool mCancel = false;

        public DeleteEntityEventArgs(T model)
        {
            mModel = model;
            mCancel = false;
        }

        public bool Cancel
        {
            get
            {
                return mCancel;
            }

            set
            {
                mCancel = value;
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
