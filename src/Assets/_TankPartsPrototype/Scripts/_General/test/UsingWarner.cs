/*
 * Empty component marked ExecuteInEditMode, with no fields or callbacks.
 */
using UnityEngine;
using UnityClient;

namespace UnityClient.test
{
    [ExecuteInEditMode]
    class UsingWarner : MonoBehaviour
    {
    }
}
