/*
 * Spawns copies of a prefab and injects each copy's dependencies through the VContainer resolver.
 * A copy is placed either at a given point or at a random offset, and can optionally take this
 * object's rotation. InstantiatePrefab also adds random rotation and scale. Both spawn methods
 * finish by appending ignoreDamaDamageComponents to the first HitBox found on the copy.
 * RandomBetween reads every Vector2 range field as (min, max).
 */
using System.Collections.Generic;
using UnityEngine;
using VContainer;
using VContainer.Unity;

public class Instantiate : MonoBehaviour
{
    [Header("References")]
    public GameObject prefab;
    public Transform parent;
    
    [Header("Spawn positions")]
    public Vector2 RandomPositionX = Vector2.zero;
    public Vector2 RandomPositionY = Vector2.zero;
    public Vector2 RandomPositionZ = Vector2.zero;
    
    public Vector2 RandomRotationX = Vector2.zero;
    public Vector2 RandomRotationY = Vector2.zero;
    public Vector2 RandomRotationZ = Vector2.zero;
    
    [Header("Spawn rotation")]
    public bool applyRotation;
    
    [Header("Spawn scale")]
    
    public bool applyScale = true;
    public Vector2 RandomScaleX = Vector2.one;
    public Vector2 RandomScaleY = Vector2.one;
    public Vector2 RandomScaleZ = Vector2.one;
    
    [Header("Uses Random Scale x")]
    public bool scaleUniformly = true;

    [Header("Spawn options")]
    public bool AtPositionWithoutParenting;
    public bool CopyRotation;
    public Vector3 Offset;

    [Inject] public IObjectResolver Resolver;

    public List<DamageComponentBase> ignoreDamaDamageComponents = new List<DamageComponentBase>();

    public void InstantiateAtPosition(Vector3 position)
    {
        var instance = default(GameObject);
      
        // Both branches set the world position to position plus Offset; they differ only in
        // whether the copy is placed under parent.
        if (AtPositionWithoutParenting)
        {
            instance = Instantiate(prefab);
            Resolver.InjectGameObject(instance);
            instance.transform.position = position + Offset;
        }
        else
        {
            instance = Instantiate(prefab, parent);
            Resolver.InjectGameObject(instance);
            instance.transform.position = position + Offset;
        }
        
        // Replaces whatever rotation the prefab brought with this object's world rotation.
        if (CopyRotation)
        {
            instance.transform.rotation = transform.rotation;
        }
        
        if (instance == null)
            _Logger.LogError("GameObject not found");
  
        Resolver.InjectGameObject(instance);

        TryAddIgnoreDamageComponent(instance, ignoreDamaDamageComponents);
    }

    [ContextMenu(nameof(InstantiatePrefab))]
    public void InstantiatePrefab()
    {
        var instance = default(GameObject);
        
        var x = RandomBetween(RandomPositionX);
        var y = RandomBetween(RandomPositionY);
        var z = RandomBetween(RandomPositionZ);
        
        var randomPos = new Vector3(x, y, z);
        
        // Without parenting, the copy starts at this object's world position. Otherwise it keeps
        // the local position it takes under parent, and the random offset is added in that local
        // space. With the default zero ranges the offset is zero.
        if (AtPositionWithoutParenting)
        {
            instance = Instantiate(prefab);
            Resolver.InjectGameObject(instance);
            instance.transform.position = transform.position;
            instance.transform.position += randomPos;
        }
        else
        {
            instance = Instantiate(prefab, parent);
            Resolver.InjectGameObject(instance);
            instance.transform.localPosition += randomPos;
        }
        
        if (CopyRotation)
        {
            instance.transform.rotation = transform.rotation;
        }
        
        // This is multiplied after any copied rotation, so the random angles turn the copy
        // relative to its current orientation rather than replacing it.
        if (applyRotation)
        {
            x = RandomBetween(RandomRotationX);
            y = RandomBetween(RandomRotationY);
            z = RandomBetween(RandomRotationZ);

            var angles = new Vector3(x, y, z);
            instance.transform.rotation *= Quaternion.Euler(angles);
        }
        
        if (applyScale)
        {
            // Uniform mode draws one factor from RandomScaleX and uses it for all three axes;
            // RandomScaleY and RandomScaleZ are read only in the other branch. With the default
            // (1,1) ranges every drawn factor is 1.
            if (scaleUniformly)
            {
                x = RandomBetween(RandomScaleX);
                var randomScale = new Vector3(x, x, x);

                var defaultScale = instance.transform.localScale;
            
                instance.transform.localScale = defaultScale.ComponentWiseMultiply(randomScale);
                
            }
            else
            {
                x = RandomBetween(RandomScaleX);
                y = RandomBetween(RandomScaleY);
                z = RandomBetween(RandomScaleZ);
        
                var randomScale = new Vector3(x, y, z);
                
                var defaultScale = instance.transform.localScale;

                instance.transform.localScale = defaultScale.ComponentWiseMultiply(randomScale);
            }
         
        }
        
        if (instance == null)
            _Logger.LogError("GameObject not found");

        TryAddIgnoreDamageComponent(instance, ignoreDamaDamageComponents);
    }

    /// <summary>
    /// Uses the float overload of Random.Range, so both ends can be returned: a range of (0,2)
    /// yields any value from 0 to 2 inclusive.
    /// </summary>
    private float RandomBetween(Vector2 fromTo)
    {
        return Random.Range(fromTo.x, fromTo.y);
    }
    
    /// <summary>
    /// Searches the object and its children and extends only the first HitBox it finds; objects
    /// without one are left unchanged.
    /// </summary>
    private static void TryAddIgnoreDamageComponent(GameObject gameObject, List<DamageComponentBase> ignoreDamaDamageComponents)
    {
        var hitBox = gameObject.GetComponentInChildren<HitBox>();
        if (hitBox == null)
            return;

        hitBox.ignoreDamaDamageComponents.AddRange(ignoreDamaDamageComponents);
    }
}
