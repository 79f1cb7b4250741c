using Microsoft.Xna.Framework;
using System;

namespace TinyEngine
{
    /// <summary>
    /// Use this object to rapidly switch between two values of the same type.
    /// <para>Particualry suitable for flashing effects.</para>
    /// </summary>
    /// <typeparam name="T">Any object type that implements the equal operator.</typeparam>
    public class Blinker<T> where T : IEquatable<T>
    {
        /// <summary>
        /// Counts expired intervals while a positive Count limits the run.
        /// </summary>
        private int counter;
        /// <summary>
        /// Milliseconds left before the next switch.
        /// </summary>
        private int elapsedInterval;
        private readonly T value1;
        private readonly T value2;

        #region Constructors

        public Blinker(T value1, T value2)
        {
            this.value1 = value1;
            this.value2 = value2;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the number of times that the CurrentValue is switched between Value1 and Value2.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// Gets the current value of the Blinker.
        /// </summary>
        public T CurrentValue { get; private set; }

        /// <summary>
        /// Gets the interval in millisecons the values switch.
        /// </summary>
        public int Interval { get; private set; }

        /// <summary>
        /// Gets a boolean value indicating whether the Blinker is running.
        /// </summary>
        public bool IsRunning { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Restart the Blinker with the last parameters used.
        /// </summary>
        public void Restart()
        {
            // Saved first because Stop resets Count to 0, which would otherwise turn a limited run
            // into an endless one.
            int count = Count;
            Stop();
            Start(Interval, count);
        }

        /// <summary>
        /// Starts the Blinker and runs infinitely, switching values by the specified interval.
        /// </summary>
        /// <param name="interval">The interval in milliseconds. If interval is 0 or less, the Blinker is stopped.</param>
        public void Start(int interval)
        {
            Start(interval, -1);
        }

        /// <summary>
        /// Starts the Blinker.
        /// </summary>
        /// <param name="interval">The interval in milliseconds. If interval is 0 or less, the Blinker is stopped.</param>
        /// <param name="count">The number of times the values are switched. If 0 or less the blinker runs infinitely.</param>
        public void Start(int interval, int count)
        {
            // An interval below 1 ms stops the Blinker instead of starting it.
            if (interval < 1)
            {
                Stop();
                return;
            }

            Interval = interval;
            Count = count;
            counter = 0;
            // Every start begins on value1, and the first switch comes only after a full interval.
            CurrentValue = value1;
            elapsedInterval = interval;
            IsRunning = true;
        }

        /// <summary>
        /// Stops the Blinker.
        /// </summary>
        public void Stop()
        {
            IsRunning = false;
            Count = 0;
        }

        /// <summary>
        /// Updates the logic of the Blinker. This Method must be called in the Update method of your game class.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            if (!IsRunning) return;

            //Updates interval
            if (elapsedInterval > 0)
            {
                // Counting down and switching happen on separate updates. With a 100 ms interval
                // and 16 ms updates, the timer reaches -12 on the seventh update and switches on
                // the eighth.
                elapsedInterval -= gameTime.ElapsedGameTime.Milliseconds;
                return;
            }

            // A Count of 0 or less never stops the Blinker.
            if (Count > 0) counter++;
            // The last switch is still made below; the run then ends with Count kept for Restart.
            if (Count > 0 && Count == counter)
                IsRunning = false;
            else
                elapsedInterval = Interval;

            //Adjust values
            CurrentValue = CurrentValue.Equals(value1) ? value2 : value1;
        }

        #endregion Methods
    }
}
