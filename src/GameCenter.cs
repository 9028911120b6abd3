using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCenter : MonoBehaviour
{
    public static GameCenter instance;

    public Daifu Player;
    public float Ground_min = -5;
    public bool Set_Infinit_Mode;
    [NonSerialized] public bool GamePass;
    public GameObject DieUI;
    public GameObject CompleteUI;
    public Text SunText;
    public Text BrainsText;

    // 相机, kept on the player and ahead in the facing direction
    public Transform MainCamera;

    public float CameraAhead = 3;
    public CameraShake CameraShake;
    public Dictionary<string, GameObject> AllPrefabs = new Dictionary<string, GameObject>();
    private Dictionary<string, List<GameObject>> Pool = new Dictionary<string, List<GameObject>>();

    private void Awake()
    {
        instance = this;
    }

    public void AddSunAmount(int total)
    {
        SunText.text = total.ToString();
    }

    public void ShowBrainsAmount(float health)
    {
        BrainsText.text = health.ToString();
    }

    public void SetCamera(int faceDirection)
    {
        var pos = Player.transform.position;
        MainCamera.position = new Vector3(pos.x + faceDirection * CameraAhead, pos.y, MainCamera.position.z);
    }

    // 从对象池取出: a hidden object of that prefab, or a new one
    public GameObject GetObject(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (!Pool.TryGetValue(prefab.name, out var pooled))
        {
            Pool[prefab.name] = pooled = new List<GameObject>();
        }

        var obj = pooled.Find(o => !o.activeSelf);
        if (!obj)
        {
            obj = Instantiate(prefab, position, rotation);
            pooled.Add(obj);
        }

        obj.transform.position = position;
        obj.SetActive(true);
        return obj;
    }

    // 放回对象池: hidden after that time
    public void PutObject(GameObject obj, float seconds)
    {
        StartCoroutine(延迟执行(seconds, () => obj.SetActive(false)));
    }

    public IEnumerator 延迟执行(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    public void GameComplete()
    {
        CompleteUI.SetActive(true);
        DataSave.DataSaveCenter.AllSun = Player.AllSun;
    }
}
