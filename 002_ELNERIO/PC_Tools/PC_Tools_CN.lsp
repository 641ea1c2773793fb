; The point-cloud tools, CN.
(princ)
