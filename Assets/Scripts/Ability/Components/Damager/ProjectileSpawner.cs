using UnityEngine;
using VContainer;
using VContainer.Unity;

/// <summary>Throws its projectile from here at the character's target on a ballistic arc: the flatter of the angles that reach
/// the target at the launch speed under gravity (the projectile's own components do the damage).</summary>
public class ProjectileSpawner : AbstractProjectileSpawner
{
    [SerializeField] private GameObject projectilePrefab;
    [SerializeField] private float launchSpeed = 10f;

    [Inject] public CharacterStateData CharacterStateData;
    [Inject] public IObjectResolver Resolver;

    public override void SpawnProjectile()
    {
        var projectile = Instantiate(projectilePrefab, transform.position, Quaternion.identity);
        Resolver.InjectGameObject(projectile);

        if (projectile.TryGetComponent(out Rigidbody body) && TryGetOptimalAngle(out var angle, out var side))
        {
            body.velocity = new Vector3(Mathf.Cos(angle) * side, Mathf.Sin(angle), 0) * launchSpeed;
        }
    }

    public override bool IsThereOptimalAngle() => TryGetOptimalAngle(out _, out _);

    private bool TryGetOptimalAngle(out float angle, out float side)
    {
        angle = 0;
        side = 1;
        var target = CharacterStateData.target.Value;
        if (!target)
        {
            return false;
        }

        var delta = target.position - transform.position;
        side = Mathf.Sign(delta.x);
        float x = Mathf.Abs(delta.x), speedSquared = launchSpeed * launchSpeed, g = -Physics.gravity.y;
        var discriminant = speedSquared * speedSquared - g * (g * x * x + 2 * delta.y * speedSquared);
        if (discriminant < 0)
        {
            return false;
        }

        angle = Mathf.Atan2(speedSquared - Mathf.Sqrt(discriminant), g * x);
        return true;
    }
}
