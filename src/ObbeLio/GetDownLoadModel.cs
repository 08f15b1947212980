/*
 * On each timer tick, broadcasts "EventUpLoadPicturesDownLoadFinish", the event ModelListPanelCtrl
 * uses to finalize a pending model.
 */
using UnityEngine;
using System;

namespace ObbeLio
{
    public class GetDownLoadModel : UnityEngine.Object, ITimerBehaviour
    {
        void ITimerBehaviour.TimerUpdate()
        {
            AppFacade.Instance.SendEventCommand(new UEvent("EventUpLoadPicturesDownLoadFinish"));
        }
    }
}
