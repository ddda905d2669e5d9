/*
 * Loads named image-target data sets into the Vuforia object tracker, one at a time. A caller
 * passes LoadDatasetGroup a map from names to a full-path flag. That method rebuilds the group
 * list, stores the finish callback, and starts a coroutine that polls until the ObjectTracker
 * exists. A second coroutine then loads one group per frame and invokes the callback. InitState is
 * -1 before any load, 0 while loading and 1 once the callback has returned. Each load stops the
 * tracker, activates the new set and restarts it, so sets loaded earlier stay active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Vuforia;


/// <summary>
/// One entry of the load list: a sequence number, a data set name or path, and whether that name is
/// an absolute path.
/// </summary>
public class DataSetGroup
{
    private int m_ID;
    private string m_name;
    private bool m_bFullPath;

    public DataSetGroup()
    {
        m_ID = 0;
        m_bFullPath = false;
    }

    public int ID
    {
        set
        {
            m_ID = value;
        }
        get
        {
            return m_ID;
        }
    }

    public string Name
    {
        set
        {
            m_name = value;
        }
        get
        {
            return m_name;
        }
    }

    public bool bFullPath
    {
        set 
        {
            m_bFullPath = value;
        }
        get
        {
            return m_bFullPath;
        }
    }
}

public class ARDataSetManager : MonoBehaviour
{
    private bool m_bRefresh = false;
    private UnityAction m_AfterAction;
    private List<DataSetGroup> m_dataSetGroup = new List<DataSetGroup>();
    /// <summary>
    /// Starts at -1, is set to 0 when a load pass begins and to 1 when it ends; read through
    /// InitState.
    /// </summary>
    private int m_initState = -1;

    void Start()
    {
        m_initState = -1;

        InitData();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void InitData()
    {
        m_bRefresh = true;
    }

    public bool Refresh
    {  
        set
        {
            m_bRefresh = value;
        }
        get
        {
            return m_bRefresh;
        }
    }

    public int InitState
    {
        get
        {
            return m_initState;
        }
    }

    public void Init()
    {
        // Only the -1 state starts a pass, so later calls do nothing; with an empty list the pass
        // just moves the state to 1 and runs any stored callback.
        if (m_initState == -1)
        {
            StartCoroutine(LoadDataSetGroup());
        }
    }

    public void LoadDatasetGroup(Dictionary<string, bool> nameDict, UnityAction finishAction)
    {
        // Null or empty input calls the callback at once and leaves the list, InitState and the
        // tracker untouched.
        if ( nameDict == null || nameDict.Count < 1)
        {
            if (finishAction != null)
            {
                finishAction();

            }

            return;
        }

        DataSetGroup groupTemp = null;
        if (m_dataSetGroup == null)
        {
            m_dataSetGroup = new List<DataSetGroup>();
        }

        // Drops the previous request's names; data sets already activated in the tracker are not
        // deactivated here.
        m_dataSetGroup.Clear();

        int i = 0;
        foreach (var item in nameDict.Keys)
        {
            groupTemp = new DataSetGroup();
            // IDs start at 1 and follow the dictionary's key order, so three keys get IDs 1, 2 and
            // 3.
            i++;
            groupTemp.ID = i;
            groupTemp.Name = item;
            groupTemp.bFullPath =  nameDict[item];
            m_dataSetGroup.Add(groupTemp);
        }

        // Stored instead of called, because loading finishes frames later in LoadDataSetGroup.
        m_AfterAction = finishAction;

        // This path does not check m_initState, so each call starts another load pass.
        StartCoroutine(WaitTracker());
    }

    private IEnumerator LoadDataSetGroup()
    {
        m_initState = 0;

        // The yield after each set spreads the loads over frames, one data set per frame.
        for (int i = 0; i <  m_dataSetGroup.Count; i++)
        {
            if (m_dataSetGroup[i].bFullPath)
            {
                LoadDataSets(m_dataSetGroup[i].Name, VuforiaUnity.StorageType.STORAGE_ABSOLUTE);
            }
            else
            {
                LoadDataSets(m_dataSetGroup[i].Name);
            }

            yield return null;
        }

        // The callback runs before the state becomes 1, so code inside it still reads InitState as
        // 0.
        if (m_AfterAction != null)
        {
            m_AfterAction();
        }

        m_initState = 1;
    }

    private void LoadDataSetGroupAtStart()
    {
        // Appends five fixed names to the list without clearing it and loads them all from default
        // storage in one frame.
        m_initState = 0;

        DataSetGroup group = new DataSetGroup();
        group.ID = 0;
        group.Name = "Poetry";
        m_dataSetGroup.Add(group);

        group = new DataSetGroup();
        group.ID = 1;
        group.Name = "Animal";
        m_dataSetGroup.Add(group);

        group = new DataSetGroup();
        group.ID = 2;
        group.Name = "shuiguo";
        m_dataSetGroup.Add(group);

        group = new DataSetGroup();
        group.ID = 3;
        group.Name = "Sport";
        m_dataSetGroup.Add(group);

        group = new DataSetGroup();
        group.ID = 4;
        group.Name = "Vehicle";
        m_dataSetGroup.Add(group);

        for (int i = 0; i < m_dataSetGroup.Count; i++)
        {
            LoadDataSets(m_dataSetGroup[i].Name);
        }

        m_initState = 1;
    }

    /// <summary>
    /// Returns false if the set is missing, fails to load or the tracker fails to restart, and logs
    /// nothing. Each call creates a new DataSet on the tracker.
    /// </summary>
    private bool LoadDataSets(string dataSetPath, VuforiaUnity.StorageType storageType)
    {
        if (!DataSet.Exists(dataSetPath, storageType))
        {
            return false;
        }

        ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        DataSet dataSet = objectTracker.CreateDataSet();
        if (!dataSet.Load(dataSetPath, storageType))
        {
            return false;
        }

        // The set is activated while the tracker is stopped. A failed restart returns false even
        // when activation succeeded.
        objectTracker.Stop();
        bool successfullyActivatedDataSet = objectTracker.ActivateDataSet(dataSet);

        if (!objectTracker.Start())
        {
            return false;
        }

        return successfullyActivatedDataSet;
    }

    private IEnumerator WaitTracker()
    {
        ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        // Polls once per frame until the tracker is available, with no timeout.
        while(objectTracker == null)
        {
            objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            yield return null;
        }

        StartCoroutine(LoadDataSetGroup());
    }

    /// <summary>
    /// Default-storage variant that logs an error when the set is missing or fails to load.
    /// </summary>
    private bool LoadDataSets(string dataSetPath)
    {
        if (!DataSet.Exists(dataSetPath))
        {
            Debug.LogError("Data set " + dataSetPath + " does not exist.");
            return false;
        }

        ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        DataSet dataSet = objectTracker.CreateDataSet();
        if (!dataSet.Load(dataSetPath))
        {
            Debug.LogError("Failed to load data set " + dataSetPath + ".");
            return false;
        }

        objectTracker.Stop();
        bool successfullyActivatedDataSet = objectTracker.ActivateDataSet(dataSet);

        if (!objectTracker.Start())
        {
            return false;
        }

        return successfullyActivatedDataSet;
    }
}
