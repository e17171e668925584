/*
 * Contract for a manager that takes FaceDistributedModel orders and exposes record, processor and
 * time limits, its processor list and a settable running record total.
 */
using System;
using System.Collections.Generic;

namespace ALROREN.Service.ResultCallback
{
    public interface IResultCallbackManager
    {
        int MaxRecordCount { get; set; }
        int MaxProcessorCount { get; set; }

        int MaxTime { get; set; }
        IList<IResultCallbackProcessor> Processors { get; }
        Int64 RecordTotal { get; set; }
        void AddData(FaceDistributedModel order);

    }
}
