/*
 * Empty MonoBehaviour with no members; attaching it adds no behaviour.
 */
using System.CodeDom.Compiler;
using UnityEngine;


public class Compiler : MonoBehaviour
{
}
