using System.Collections.Generic;
using UnityEngine;

public class HitBox : MonoBehaviour
{
    public List<DamageComponentBase> ignoreDamaDamageComponents = new List<DamageComponentBase>();
}
