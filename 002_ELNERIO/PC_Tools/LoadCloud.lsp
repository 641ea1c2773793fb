; (PC:LoadPCloud file unit app) attaches a point cloud file at the origin; unit is the one-letter
; unit code of the attach prompt.
(defun PC:LoadPCloud (file unit app)
  (command "_.POINTCLOUDATTACH" file unit "0,0,0" "1" "0")
  (princ)
)
