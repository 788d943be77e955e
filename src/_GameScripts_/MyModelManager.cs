/*
 * Double-buffered model queue. AddModel either runs a model at once or appends it to the list not
 * currently being processed. Update processes the current list, moves any model still waiting into
 * the other list, clears the current list and swaps the two.
 */
using System;
using System.Collections.Generic;
using model;
using UnityEngine;
using Object = UnityEngine.Object;

public class MyModelManager : mySingleton<MyModelManager>
{
    private const int MESSAGE_LIST_MAX = 2;
    private int _iCurrentListIndex;
    private List<Model>[] _modelList = new List<Model>[MESSAGE_LIST_MAX];
    public MyModelManager()
    {
        for(int i=0;i<MESSAGE_LIST_MAX;i++)
        {
            _modelList[i] = new List<Model>();
        }
    }

    public bool ModelIsEmpty()
    {
        return _modelList[0].Count == 0 && _modelList[1].Count == 0;
    }

	void changeListIndex()
    {
        _iCurrentListIndex = _iCurrentListIndex == 0 ? 1 : 0;
    }

    void updateModel(List<Model> modelList)
    {
        if (modelList.Count > 0)  // 現在の作業リストに要素があるなら
        {
            foreach (Model m in modelList)
            {
                bool AddToWait = true;
                // A model whose delay has not elapsed is not updated, and it is re-queued.
                if (m.UpdateDelayTime())   //如果延迟时间已到则更新，否着放回等待处理队列
                {
                    AddToWait = m.Update();      
                }

                if (AddToWait)
                {
                    // This goes into the other list, so the list being iterated is never modified
                    // during the foreach.
                    AddModel(m, true);
                }
            }

            // 処理したら要素を削除
            modelList.Clear();
        }

        // 直接更新が終わったので次のリストに処理が入るように調整する
        changeListIndex();
    }

    /// <summary>
    /// A model that runs immediately is expected to return false from Update. A true result is only
    /// logged and is not queued.
    /// </summary>
    public void AddModel(Model model, bool bOnlyAdd = false)
    {
		if(!bOnlyAdd && model.ImmediatelyRun())
        {
            if (model.Update())
            {
                myDebug.LogError("No Return false!!!" + model.ToString());
            }
        }
        else
        {
            _modelList[p_iNextListIndex].Add(model);
        }
    }

    public void Update()
    {
        updateModel(_modelList[_iCurrentListIndex]);
    }

	public void Clear()
    {
        foreach (List<Model> item in _modelList)
        {
            item.Clear();
        }
    }

    /// <summary>
    /// Always the list opposite the one Update will process next, so new models wait at least until
    /// the following call.
    /// </summary>
    private int p_iNextListIndex { get { return _iCurrentListIndex == 0 ? 1 : 0; } }

}
