using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    /// <summary>
    /// Helper for emitting a continuous stream of particles.
    /// </summary>
    public class ParticleEmitter
    {
        /// <summary>
        /// Constructs a new particle emitter object.
        /// </summary>
        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond,
                               Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            // Converts the rate to an interval: 50 per second gives 0.02 s. A rate of 0 yields
            // infinity, so no particles are ever emitted.
            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.previousPosition = initialPosition;
        }


        /// <summary>
        /// Updates the emitter, creating the appropriate number of particles
        /// spaced out between the previous frame position and the new position
        /// passed in as an argument.
        /// </summary>
        public void Update(float fElapsedSec, Vector3 newPosition)
        {
            // If we ae not supposed to be emitting any particles, early out.
            if(fElapsedSec > 0)
            {
                Random generator = new Random();
                // Drawn once per update, so every particle from one update shares this velocity. X
                // and Z each fall in [0, 0.5), and Y is 0.
                Vector3 vMaxParticleVelocity = new Vector3(((float)generator.NextDouble()/2.0f), 0, ((float)generator.NextDouble()/2.0f));

                // Work out how much time has passed since the previous update.
                float timeLeftOver = this.timeLeftOver + fElapsedSec;
                // Starts at minus the carried-over time, so the first particle lands where the
                // previous interval would have ended. Example: interval 0.02, leftover 0.005,
                // elapsed 0.016. The total is 0.021, so one particle is emitted at mu = 0.015 /
                // 0.016 ≈ 0.94, and 0.001 carries over.
                float lopValue = -this.timeLeftOver;

                // The comparison is strict, so a total exactly equal to the interval emits nothing
                // yet and carries over.
                while (timeLeftOver > this.timeBetweenParticles)
                {
                    lopValue += this.timeBetweenParticles;

                    // Shorten our time allowance by the amount between
                    // particles we have just created.
                    timeLeftOver -= this.timeBetweenParticles;

                    // Work out how far we have progressed between the
                    // previous and current position, so we can evenly
                    // distribute particles along the whole path.
                    float mu = lopValue / fElapsedSec;

                    // Lerp to work out the position at which to
                    // create the next particle.
                    Vector3 position = Vector3.Lerp(previousPosition, newPosition, mu);

                    // Random offset in [0, 1) on X and Z, shifting particles toward positive X and
                    // Z only.
                    Vector3 offSetPos = new Vector3((float)generator.NextDouble(), 0, (float)generator.NextDouble());
                    // Create a particle.
                    particleSystem.AddParticle(position+offSetPos, vMaxParticleVelocity);
                }

                // Store any time we didn't use, so it can be part of the next update.
                this.timeLeftOver = timeLeftOver;
            }


            // Store the current position, so we can lerp
            // from there during the next frame.
            previousPosition = newPosition;
        }


        #region Fields


        // The particle system we are emitting particles into.
        public ParticleSystem particleSystem;

        // How long it takes to emit one particle (serves as a particle/second emitter)
        float timeBetweenParticles;

        // Keep track of the position where we emitted our last particle
        Vector3 previousPosition;

        // That amount of time in the frame that wasn't allocated due to rounding errors
        // is stored in this variable and added to the next frame's allocation
        float timeLeftOver;


        #endregion
    }
}
