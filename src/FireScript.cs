using Assets.Core.Extensions;
using Assets.Scripts;
using Assets.Scripts.App.InGame.Player.Events;
using Assets.Scripts.Services;
using System;
using UnityEngine;
using Assets.Scripts.App.InGame.Player.Events.PlayerBulletActionsEvent;

public class FireScript : MonoBehaviour
{
    public GameObject bulletPrefab;
    public Transform firePoint;
    public Camera playerCamera; // Direct reference to the player's camera
    public RectTransform crosshair;
    public Guid mainCharacterId { get; set; }

    public MatchSocketService _matchSocketService;

    public FireAudioScript fireAudioScript;

    public float bulletSpeed = 20f; // Speed of the bullet
    public float bulletLifetime = 2f; // Time in seconds before the bullet is destroyed
    public bool Enabled = true;
    /// <summary>
    /// Starts at creation time, so the first shot is accepted only after more than one second has
    /// passed.
    /// </summary>
    public DateTime LastFiredDate = DateTime.UtcNow;

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && Enabled) // 0 for left mouse button
        {
            // The one-second cooldown uses wall-clock UTC time, so Time.timeScale doesn't affect
            // it.
            if(LastFiredDate.AddSeconds(1) < DateTime.UtcNow)
            {
                // Called without a CharacterId, so bullets fired locally have a null From.
                Shoot();
                if(fireAudioScript.HasValue())
                {
                    fireAudioScript.Play();
                }
                LastFiredDate = DateTime.UtcNow;
                if(_matchSocketService != null)
                {
                    // Each shot gets a fresh ObjectId, sent after the local bullet already exists.
                    _matchSocketService.Send("CreateBullet", new CreateBulletEvent { CharacterId = mainCharacterId, ObjectId = Guid.NewGuid() });
                }
            }
        }
    }

    public void Shoot(Guid? CharacterId = null)
    {
        try
        {
            // Do nothing while the component is disabled
            if (!this.enabled)
            {
                return;
            }

            // Get the position of the crosshair
            Vector3 crosshairPosition = crosshair.position;

            // Get the ray from the crosshair position
            Ray ray = playerCamera.ScreenPointToRay(crosshairPosition);

            // Raycast to find where the crosshair is aiming
            Vector3 targetPoint;
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                // Target hit, set the target point
                targetPoint = hit.point;
            }
            else
            {
                // No target hit, shoot towards a default distance
                targetPoint = ray.GetPoint(100);
            }

            // Rotate firePoint to look at the target
            firePoint.LookAt(targetPoint);

            // Instantiate the bullet
            GameObject bullet = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
            Bullet bulletComponent = bullet.GetComponent<Bullet>();
            bulletComponent.From = CharacterId;
            bulletComponent.MainCharacterId = mainCharacterId;
            // Move the bullet towards the target point
            Rigidbody bulletRigidbody = bullet.GetComponent<Rigidbody>();
            if (bulletRigidbody != null)
            {
                // Set the bullet's velocity towards the target
                bulletRigidbody.velocity = (targetPoint - firePoint.position).normalized * bulletSpeed;
            }

            // Destroy the bullet after a certain time
            Destroy(bullet, bulletLifetime);
        }
        catch (Exception ex)
        {
            // Errors are logged but not rethrown, so Update still records LastFiredDate and
            // notifies the server.
            Debug.LogException(ex);
        }

    }
}
