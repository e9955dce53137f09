/*
 * Gives each install a persistent user id. On loading it reads "UserID" from PlayerPrefs; if that
 * is missing or empty, it generates a 12-character id from a 24-character alphabet and stores it.
 */
using System.Collections;
using CatGame.Scripts.Services;
using UnityEngine;

public class UserService : AsyncService
{
    public string UserId { get; private set; }

    private static string GenerateId()
    {
        const string chars = "acmnpsdfghkqweruxzv23457";
        string id = string.Empty;

        for (int i = 0; i < 12; i++)
        {
            // Unity's integer Random.Range excludes its upper bound, so the indices run from 0 to
            // 23.
            id = id + chars[Random.Range(0, chars.Length)];
        }

        return id;
    }

    protected override IEnumerator LoadRoutine()
    {
        UserId = PlayerPrefs.GetString("UserID", string.Empty);
        if (UserId == string.Empty)
        {
            UserId = GenerateId();
            PlayerPrefs.SetString("UserID", UserId);
        }
        yield return null;
    }
}
