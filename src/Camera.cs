using System;

namespace TalnoNo
{
    /// <summary>
    /// The world map's camera: it looks down on a point of the map from a height between the far
    /// and the near distance (negative, as the view translates). The player pans by dragging and
    /// zooms with the wheel; ChoreoMoveTo glides it for the phases.
    /// </summary>
    public class Camera
    {
        const float ZOOMSTEP = 0.1f;
        const float EASE = 6f;

        int width;
        int height;
        int maxDist;
        int minDist;

        float focusX;
        float focusY;
        float zoom = 1;
        float targetX;
        float targetY;
        float targetZoom = 1;

        float choreoTime;
        float choreoElapsed;
        float choreoStartX, choreoStartY, choreoStartZoom;
        bool choreoActive;
        bool choreoLocks;

        Point lastMouse;

        public float finalCameraX;
        public float finalCameraY;
        float cameraHeight;

        /// <summary>
        /// width and height are the map's size in tiles; the distances are negative heights, max
        /// the farther.
        /// </summary>
        public Camera(int width, int height, int maxDist, int minDist)
        {
            this.width = width;
            this.height = height;
            this.maxDist = maxDist;
            this.minDist = minDist;
        }

        public float Height { get { return cameraHeight; } }

        /// <summary>
        /// Puts the camera over the map's centre, fully zoomed out, at once.
        /// </summary>
        public void ResetCameraSnap()
        {
            targetX = focusX = (width - 1) * Constants.TILESIZE / 2f;
            targetY = focusY = (height - 1) * Constants.TILESIZE / 2f;
            targetZoom = zoom = 1;
            choreoActive = false;
            Apply();
        }

        public void ChoreoMoveTo(float x, float y, float time)
        {
            ChoreoMoveTo(x, y, time, targetZoom, false);
        }

        public void ChoreoMoveTo(float x, float y, float time, float zoomLevel)
        {
            ChoreoMoveTo(x, y, time, zoomLevel, false);
        }

        /// <summary>
        /// Glides to the point and zoom (0 nearest, 1 farthest) over the time; when locked, the
        /// player cannot move the camera until it arrives.
        /// </summary>
        public void ChoreoMoveTo(float x, float y, float time, float zoomLevel, bool lockInput)
        {
            choreoStartX = focusX;
            choreoStartY = focusY;
            choreoStartZoom = zoom;
            targetX = x;
            targetY = y;
            targetZoom = Helpers.Clamp(zoomLevel);
            choreoTime = Math.Max(0.01f, time);
            choreoElapsed = 0;
            choreoActive = true;
            choreoLocks = lockInput;
        }

        public void Update(float elapsedTime)
        {
            if (choreoActive)
            {
                choreoElapsed += elapsedTime;
                float t = Helpers.smoothstep(Helpers.Clamp(choreoElapsed / choreoTime));
                focusX = Helpers.Lerp(choreoStartX, targetX, t);
                focusY = Helpers.Lerp(choreoStartY, targetY, t);
                zoom = Helpers.Lerp(choreoStartZoom, targetZoom, t);
                if (choreoElapsed >= choreoTime)
                    choreoActive = false;
            }
            else
            {
                float k = Helpers.Clamp(elapsedTime * EASE);
                focusX = Helpers.Lerp(focusX, targetX, k);
                focusY = Helpers.Lerp(focusY, targetY, k);
                zoom = Helpers.Lerp(zoom, targetZoom, k);
            }
            Apply();
        }

        public void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY)
        {
            Point mouse = inputManager.MousePos;
            if (choreoActive && choreoLocks)
            {
                lastMouse = mouse;
                return;
            }
            float worldPerPixel = -cameraHeight / (Constants.optionsData.VideoWidth / 2f);
            if (inputManager.MouseLeftHeld && lastMouse != null)
            {
                targetX -= (mouse.X - lastMouse.X) * worldPerPixel;
                targetY -= (mouse.Y - lastMouse.Y) * worldPerPixel;
                focusX = targetX;
                focusY = targetY;
                choreoActive = false;
            }
            lastMouse = mouse;
            if (inputManager.MouseWheelUp) targetZoom = Helpers.Clamp(targetZoom - ZOOMSTEP);
            if (inputManager.MouseWheelDown) targetZoom = Helpers.Clamp(targetZoom + ZOOMSTEP);
            // The mercenary roster stands beyond the map's bottom-right corner (GeoScape.DrawMercenaries):
            // the view pans up to half a screen past that corner to show all of it.
            targetX = Helpers.Clamp(targetX, 0, width * Constants.TILESIZE + worldPerPixel * Constants.optionsData.VideoWidth / 2f);
            targetY = Helpers.Clamp(targetY, 0, height * Constants.TILESIZE + worldPerPixel * Constants.optionsData.VideoHeight / 2f);
        }

        void Apply()
        {
            finalCameraX = -focusX;
            finalCameraY = -focusY;
            cameraHeight = Helpers.Lerp(minDist, maxDist, zoom);
        }
    }
}
