using System;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// Defines static properties to access the different platform bridges
    /// that abstracts the implementation of the platform interfaces.
    /// </summary>
    public static class PlatformBridge
    {
        /// <summary>
        /// These are set only through the setters below, which refuse any change once
        /// TinyGame.Instance exists.
        /// </summary>
        private static AchievementsBridge achievementsBridge;
        private static GameBridge gameBridge;
        private static IOBridge ioBridge;

        /// <summary>
        /// Gets or sets the AchievementsBridge instance used by the game that helps with
        /// adapting the IAchievements implementation to the platform used to run the game.
        /// </summary>
        public static AchievementsBridge AchievementsBridge
        {
            get
            {
                return PlatformBridge.achievementsBridge;
            }

            set
            {
                AssertValidAssigment();

                PlatformBridge.achievementsBridge = value;
            }
        }

        /// <summary>
        /// Gets or sets the GameBridge instance used by the game that helps with
        /// adapting the IGame implementation to the platform used to run the game.
        /// </summary>
        public static GameBridge GameBridge
        {
            get
            {
                return PlatformBridge.gameBridge;
            }

            set
            {
                AssertValidAssigment();

                PlatformBridge.gameBridge = value;
            }
        }

        /// <summary>
        /// Gets or sets the IOBridge instance used by the game that helps with
        /// adapting the IIO implementation to the platform used to run the game.
        /// </summary>
        public static IOBridge IOBridge
        {
            get
            {
                return PlatformBridge.ioBridge;
            }

            set
            {
                AssertValidAssigment();

                PlatformBridge.ioBridge = value;
            }
        }

        /// <summary>
        /// Asserts that the value of a bridge class property is assigned before the
        /// game is initialized.
        /// </summary>
        private static void AssertValidAssigment()
        {
            // Once the game object exists, every assignment throws, including one of null. All
            // three bridges must be set before the game class is created; a getter returns null
            // for a bridge never set.
            if (TinyGame.Instance != null)
            {
                throw new InvalidOperationException("Assign property value before instantiating the game class.");
            }
        }
    }
}
